/*
 * Fills one ranked row of a top-ten list with a name, a vote count, a star fill, a colour chosen
 * by rank and a profile picture that is cached on disk before it is shown. The UserVideo overload
 * also posts the video ID and parses the reply into a UserVideo kept in currentUserVideo. It
 * passes that UserVideo to singleVideoMenuUIController and only then adds the click listener. A
 * new Setup stops the previous row's picture and video loads before starting its own.
 */
using Common;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TopView : MonoBehaviour
{
    public Button btnTopTen;
    public Color[] color;
    public Image imgProfilePic;
    public Image starFill;
    public Text txtName;
    public Text txtVote;
    public Image imgMain;
	
    UnityWebRequest uwr;

    Coroutine coroutine = null;
    Coroutine videoCoroutine = null;

    UserVideo currentUserVideo;

    /// <summary>
    /// Stopping the earlier coroutine keeps a slow download for a previous row from overwriting
    /// this row's picture. This overload starts no video request, so currentUserVideo keeps
    /// whatever an earlier call set.
    /// </summary>
    public void Setup(int idx, string id, string name, int vote, float amount, string profilePath)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(LoadProfilePicCoroutine(profilePath, idx));

        this.SetStarFill(amount);
        this.SetName(name);
        this.SetVotes(vote);
        this.SetColor(idx);
    }

    public void Setup(int idx, UserVideo userVideo, UnityAction callback = null)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(LoadProfilePicCoroutine(userVideo.UserProfilePicture, idx));
        if (videoCoroutine != null)
        {
            StopCoroutine(videoCoroutine);
        }
        videoCoroutine = StartCoroutine(LoadVideo(userVideo.VideoID, callback));

        // Score / Total goes straight to Image.fillAmount, which Unity clamps to 0..1. Votes must
        // be an integer string: int.Parse throws on anything else, after both loads have already
        // started.
        this.SetStarFill(userVideo.Score / userVideo.Total);
        this.SetName(userVideo.UserName);
        this.SetVotes(int.Parse(userVideo.Votes));
        this.SetColor(idx);
    }

    /// <summary>
    /// Each call adds one more listener, and earlier ones stay until RemoveAllListener. The
    /// callback is nulled after its first run, so within one listener it fires once while the
    /// navigation step runs on every click.
    /// </summary>
    public void AddClickListener(UnityAction callback = null)
    {
        btnTopTen.onClick.AddListener(() => {

            if (currentUserVideo != null)
            {
                AppManager.Instance.userController.SetCurrentUserVideo(currentUserVideo);
                AppManager.Instance.singleVideoMenuUIController.PrepareTopTenVideo(currentUserVideo);
            }
            if (callback != null)
            {
                callback();
                callback = null;
            }
        });
    }

    public void RemoveClickListener(UnityAction callback = null)
    {
        btnTopTen.onClick.RemoveListener(() => { 
            callback();
        });
    }

    public void RemoveAllListener()
    {
        btnTopTen.onClick.RemoveAllListeners();
    }

    void SetStarFill(float amount)
    {
        starFill.fillAmount = amount;
    }

    void SetName(string name)
    {
        txtName.text = name;
    }

    void SetVotes(int vote)
    {
        txtVote.text = string.Format("{0} Votes",vote);
    }

    /// <summary>
    /// Ranks 0, 1 and 2 get their own colours and every index from 3 upward shares color[3], so the
    /// array needs at least four entries.
    /// </summary>
    void SetColor(int idx)
    {
        if (idx < 3)
        {
            imgMain.color = color[idx];
        }
        else
        {
            imgMain.color = color[3];
        }
    }

   
    /// <summary>
    /// Posts the video ID as videoIdPost and reads labelled values out of the plain-text reply with
    /// UserDataController.Parse. The UserVideo built here gets only user ID, name, video ID, URL
    /// and picture; score, total and votes are not set.
    /// </summary>
    IEnumerator LoadVideo(string videoID, UnityAction callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("videoIdPost", videoID);

        UnityWebRequest videoData = UnityWebRequest.Post(AppConstants.APP_INFO_SHOOT_URL, form);

        videoData.useHttpContinue = false;
        videoData.SetRequestHeader("Range", "bytes=0-100");

        yield return videoData.SendWebRequest();
        // After a failed request the row gets no video and no click listener.
        if (!string.IsNullOrEmpty(videoData.error))
        {
            yield break;
        }
        string results = videoData.downloadHandler.text;
        string URL = UserDataController.Parse(results, "URL:");
        string UserID = UserDataController.Parse(results, "UserID:");
        string Picture = UserDataController.Parse(results, "Picture:");
        string ID = UserDataController.Parse(results, "ID:");
        string UserName = UserDataController.Parse(results, "UserName:");

        UserVideo _userVideo = new UserVideo();
        _userVideo.UserID = UserID;

        _userVideo.UserName = UserName;
        _userVideo.VideoID = ID;
        _userVideo.URL = URL;
        _userVideo.UserProfilePicture = Picture;

        // Stored before the listener is added, so the first click already finds it.
        this.currentUserVideo = _userVideo;

        AppManager.Instance.singleVideoMenuUIController.LoadTopTenVideos(_userVideo);

        AddClickListener(callback);
    }

    /// <summary>
    /// Pictures are cached as USER_DATA_PATH + "TopTen/" + the file name without extension + the
    /// PNG extension, and the network is used only when that file is missing. For a path ending in
    /// abc.jpg the cache file is TopTen/abc with the PNG extension. A failed download ends the
    /// coroutine and leaves the previous sprite in place.
    /// </summary>
    IEnumerator LoadProfilePicCoroutine(string path, int idx)
    {
        string topTenPath = "TopTen/";
        string ProfilePath = AppConstants.USER_DATA_PATH + topTenPath;
        string fileName = System.IO.Path.GetFileNameWithoutExtension(path);

        if (!Utils.IsFileExisting(ProfilePath + fileName + AppConstants.IMG_EXTENTION_PNG))
        {
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();

            if (string.IsNullOrEmpty(www.error))
            {
                Utils.WriteTexture(ProfilePath, fileName, www.downloadHandler.data);
            }
            else
            {
                yield break;
            }
        }

        Texture2D texture = Common.Utils.ReadTexture(ProfilePath, fileName);
        float w = texture.width;
        float h = texture.height;
        // The sprite spans the whole texture with its pivot at the bottom-left corner.
        Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, w, h), new Vector2(0, 0));
        SetProfileImage(sprite, w, h);

        yield return new WaitForEndOfFrame();
    }

    void SetProfileImage(Sprite sprite, float w = 0, float h = 0)
    {
        imgProfilePic.sprite = sprite;

        // Zero sizes are skipped so nothing divides by zero; otherwise a 400×200 texture sets the
        // fitter's ratio to 2. The image must carry an AspectRatioFitter.
        if (w != 0 && h != 0)
        {
            imgProfilePic.GetComponent<AspectRatioFitter>().aspectRatio = (w / h);
        }
    }
}

/*
 * Fills one cell of a video grid with a thumbnail, a frame sprite chosen by a state code and a
 * vote text. Each Setup stops the cell's earlier download. LoadVideoImageCoroutine caches
 * thumbnails as PNG files on disk and downloads only when the cached file is missing. The cell
 * keeps the thumbnail it created and destroys it when a newer one arrives. Its button stores the
 * chosen UserVideo in userController and asks videoPreviewMenuUIController to prepare it.
 */
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class VideoPorfileView : MonoBehaviour
{
    public Sprite[] sprVideoFrames;

    public Image imgVideo;
    public Image imgVideoFrame;
    public Text txtVotes;

    public Button btnVideo;

    Coroutine coroutine = null;

    UserVideo currentUserVideo;

    // The thumbnail this cell made last; it is destroyed when the next one is set.
    Sprite loadedSprite;

    /// <summary>
    /// This overload never sets currentUserVideo, so the button keeps the video from an earlier
    /// UserVideo Setup, if there was one.
    /// </summary>
    public void Setup(string path, string frame, string votes, string id)
    {
        // "Empty" means there is no thumbnail. A reused cell stops its earlier load and drops its
        // old thumbnail, so it then shows none.
        imgVideo.sprite = null;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        if (path != "Empty")
        {
            coroutine = StartCoroutine(LoadVideoImageCoroutine(path, id));
        }

        this.SetFrame(frame);
        this.SetVotes(votes);
    }

    public void Setup(UserVideo userVideo)
    {
        // A reused cell stops its earlier load and drops its old thumbnail, so an "Empty" one
        // shows none.
        imgVideo.sprite = null;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        if (userVideo.Thumbnail != "Empty")
        {
            coroutine = StartCoroutine(LoadVideoImageCoroutine(userVideo.Thumbnail, userVideo.UserID));
        }

        this.SetFrame(userVideo.State);
        this.SetVotes(userVideo.Votes);

        // Stored last, so a click during the thumbnail download already opens this video.
        this.currentUserVideo = userVideo;
    }

    /// <summary>
    /// Each call adds one more listener. The callback is nulled after its first run, so it fires
    /// once per listener while the navigation step repeats on every click.
    /// </summary>
    public void AddListener(UnityAction callback)
    {
        btnVideo.onClick.AddListener(() => 
        {
            if(currentUserVideo != null)
            {
                AppManager.Instance.userController.SetCurrentUserVideo(currentUserVideo);
                AppManager.Instance.videoPreviewMenuUIController.PrepareProfileVideo(currentUserVideo);
            }

            if (callback != null)
            {
                callback();
                callback = null;
            }
        });
    }

    public void RemoveListner(UnityAction callback)
    {
        btnVideo.onClick.RemoveListener(callback);
    }

    public void RemoveAllListener()
    {
        btnVideo.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Thumbnails for the signed-in user go under USER_DATA_PATH + id + "/Video/", and anyone
    /// else's go under "Visitor/" + id + "/Video/". With current user 42, id "42" gives 42/Video/
    /// and id "7" gives Visitor/7/Video/. The id is compared as a string against the numeric user
    /// ID's ToString.
    /// </summary>
    IEnumerator LoadVideoImageCoroutine(string path, string id)
    {
        imgVideo.sprite = null;
        bool isVisitor = !AppManager.Instance.userController.currentUser.ID.ToString().Equals(id);
        string userVideoPath = isVisitor ? "Visitor/" + id + "/Video/" : id + "/Video/";
        string videoPath = AppConstants.USER_DATA_PATH + userVideoPath;
        string fileName = System.IO.Path.GetFileNameWithoutExtension(path);

        if (!Utils.IsFileExisting(videoPath + fileName + AppConstants.IMG_EXTENTION_PNG))
        {
            using UnityWebRequest videoData = UnityWebRequest.Get(path);

            yield return videoData.SendWebRequest();

            if (string.IsNullOrEmpty(videoData.error))
            {
                Utils.WriteTexture(videoPath, fileName, videoData.downloadHandler.data);
            }
            else
            {
                // A failed download ends here, and the cell keeps the empty sprite that Setup
                // cleared.
                yield break;
            }
        }

        Texture2D texture = Utils.ReadTexture(videoPath, fileName);
        float w = texture.width;
        float h = texture.height;
        Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, w, h), new Vector2(0, 0));
        SetVideoImage(sprite, w, h);

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Destroying the previous sprite and its texture frees the thumbnail this cell replaced. Zero
    /// sizes skip the aspect update so nothing divides by zero.
    /// </summary>
    void SetVideoImage(Sprite sprite, float w, float h)
    {
        if (loadedSprite != null)
        {
            Destroy(loadedSprite.texture);
            Destroy(loadedSprite);
        }
        loadedSprite = sprite;
        imgVideo.sprite = sprite;

        if (w != 0 && h != 0)
        {
            imgVideo.GetComponent<AspectRatioFitter>().aspectRatio = (w / h);
        }
    }

    /// <summary>
    /// "P", "E", "B" and "T" pick frames 0 to 3, and every other value, null included, picks frame
    /// 4, so five sprites are needed.
    /// </summary>
    void SetFrame(string type)
    {
        switch (type)
        {
            case "P":
                SetVideFrame(sprVideoFrames[0]);
                break;
            case "E":
                SetVideFrame(sprVideoFrames[1]);
                break;
            case "B":
                SetVideFrame(sprVideoFrames[2]);
                break;
            case "T":
                SetVideFrame(sprVideoFrames[3]);
                break;
            default:
                SetVideFrame(sprVideoFrames[4]);
                break;
        }
    }

    void SetVideFrame(Sprite sprite)
    {
        imgVideoFrame.sprite = sprite;
    }

    void SetVotes(string votes)
    {
        txtVotes.text = votes;
    }
}

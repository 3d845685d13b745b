/*
 * Previews and uploads the clip whose path is stored under the "path_video" PlayerPrefs key.
 * ShowUpload slides the panel in or out by tweening its bottom offset. Showing it first calls
 * InitializeVideo, which prepares the VideoPlayer and starts LoadVideo to start the player, pause
 * it and size the preview. AddListener and RemoveListener wire the play, pause, save and upload
 * buttons plus the end-of-clip event. Both upload buttons run UploadVideo with a type letter,
 * which shows a loader and then a success or failure notification.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class UploadVideoView : MonoBehaviour
{
    /// <summary>
    /// Fits the longer side to its maximum and scales the other side by integer division. 1920×1080
    /// with 800×600 gives 800×450, and 720×1280 gives 337×600. Equal sides take the else branch, so
    /// a square becomes maxHeight on both axes.
    /// </summary>
    internal static int[] ScaleToFit(int width, int heigth, int maxWidth, int maxHeight)
    {
        int newWidth = width;
        int newHeight = heigth;

        if (width > heigth)
        {
            newWidth = maxWidth;
            newHeight = (newWidth * heigth) / width;
        }
        else
        {
            newHeight = maxHeight;
            newWidth = (newHeight * width) / heigth;
        }

        return new int[] { newWidth, newHeight};
    }

    [Header("Upload UI")]
    public RectTransform rectUploadPanel;
    public RectTransform rectRawImage;
    public RectTransform rectNotif;

    public Text txtNotif;
    public Button btnUpload;
    public Button btnSave;
    public Button btnPlay;
    public Button btnBackUpload;
    public Button btnPause;

    public VideoPlayer videoPlayer;
    public RawImage rawImageVideo;
    public AspectRatioFitter arfRawImageVideo;

    int rawImageOriginWidth;
    int rawImageOriginHeight;

    /// <summary>
    /// Bottom offset used for the hidden panel; it is recomputed from the screen height before each
    /// use.
    /// </summary>
    private float bottomIn = UIManager.DEFAULT_HEIGHT;
    private float bottomOut = 0f;

    bool playVideo = false;
    string uploadVideoPath = null;

    bool hasVideoVersioning = false;

    public void ResetView()
    {
        // The hidden offset is the larger of DEFAULT_HEIGHT and the screen height. ResetView
        // applies it directly, without a tween.
        bottomIn = UIManager.DEFAULT_HEIGHT > Screen.height ? UIManager.DEFAULT_HEIGHT : Screen.height;
        rectUploadPanel.offsetMin = new Vector2(rectUploadPanel.offsetMin.x, bottomIn);
    }

    public void ShowUpload(bool show, UnityAction callback = null)
    {
        // KillAll stops every DOTween tween in the app, not just this panel's, before the new
        // slide starts.
        DOTween.KillAll();

        bottomIn = UIManager.DEFAULT_HEIGHT > Screen.height ? UIManager.DEFAULT_HEIGHT : Screen.height;
        bottomOut = 0;

        if (show)
        {
            InitializeVideo();

            // Showing tweens bottomIn down to 0, while hiding tweens bottomOut up to the hidden
            // offset. Each step writes the tweened value into offsetMin.y. With a 2400-pixel
            // screen taller than DEFAULT_HEIGHT, showing moves the offset from 2400 to 0 over 0.3
            // s.
            DOTween.To(() => bottomIn, x => bottomIn = x, bottomOut, 0.3f)
                .OnUpdate(() =>
                {
                    rectUploadPanel.offsetMin = new Vector2(rectUploadPanel.offsetMin.x, bottomIn);
                })
                .OnComplete(() => {
                    if (callback != null)
                    {
                        callback();
                        callback = null;
                    }
                });
        }
        else
        {
            DOTween.To(() => bottomOut, x => bottomOut = x, bottomIn, 0.3f)
                .OnUpdate(() =>
                {
                    rectUploadPanel.offsetMin = new Vector2(rectUploadPanel.offsetMin.x, bottomOut);
                })
                .OnComplete(() => {
                    if (callback != null)
                    {
                        callback();
                        callback = null;
                    }
                });
        }

       
    }
	
	public void ShowNotification(bool success)
	{		
		NotificationController.Show(success ? "UPLOAD SUCCESSFUL" : "UPLOAD FAILED", true, null);
	}

    /// <summary>
    /// Method groups are used so RemoveListener can detach the same delegates. Calling AddListener
    /// twice without RemoveListener registers each handler twice.
    /// </summary>
    public void AddListener()
    {
        btnPause.onClick.AddListener(OnClickPause);
        btnPlay.onClick.AddListener(OnClickPlay);
        btnSave.onClick.AddListener(OnClickUploadDraft);
        btnUpload.onClick.AddListener(OnClickUploadEvent);

        videoPlayer.loopPointReached += EndReached;
    }

    public void RemoveListener()
    {
        btnPause.onClick.RemoveListener(OnClickPause);
        btnPlay.onClick.RemoveListener(OnClickPlay);
        btnSave.onClick.RemoveListener(OnClickUploadDraft);
        btnUpload.onClick.RemoveListener(OnClickUploadEvent);

        videoPlayer.loopPointReached -= EndReached;
    }

    public void InitializeVideo()
    {
        uploadVideoPath = PlayerPrefs.GetString("path_video");
        hasVideoVersioning = Common.Utils.HasVideoURLVersion(uploadVideoPath);
        // The preview is turned 90 degrees about Z, and also 180 degrees about Y when
        // HasVideoURLVersion is true for the path.
        rectRawImage.transform.localEulerAngles = new Vector3(0, hasVideoVersioning ? 180 : 0, 90);
        videoPlayer.url = uploadVideoPath;

        videoPlayer.Prepare();

        // The raw image size is read before LoadVideo resizes it, and it serves as the bound for
        // clip sources.
        rawImageOriginWidth = Mathf.RoundToInt(rectRawImage.rect.width);
        rawImageOriginHeight = Mathf.RoundToInt(rectRawImage.rect.height);

        btnPlay.gameObject.SetActive(true);
        btnPause.gameObject.SetActive(false);

        playVideo = false;

        StartCoroutine(LoadVideo());
    }

    IEnumerator LoadVideo()
    {
        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }

        // Play followed by Pause leaves the player paused, matching the play button that
        // InitializeVideo shows.
        videoPlayer.Play();
        videoPlayer.Pause();

        rawImageVideo.texture = videoPlayer.texture;

        int[] size;

        // Clip sources fit inside the original raw image size; other sources fit the texture size
        // to the screen size.
        if (videoPlayer.source == VideoSource.VideoClip)
        {
            size = ScaleToFit((int)videoPlayer.clip.width, (int)videoPlayer.clip.height, rawImageOriginWidth, rawImageOriginHeight);
        }
        else
        {
            Texture texture = videoPlayer.texture;
            size = ScaleToFit(texture.width, texture.height, Screen.width, Screen.height);
        }

        rectRawImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size[0]);
        rectRawImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size[1]);
    }

    /// <summary>
    /// The loader stays up until the request ends, and there is no timeout here. Success means the
    /// response body equals "se guardo" exactly, with no trimming or case folding; any other body
    /// counts as failure.
    /// </summary>
    IEnumerator UploadVideo(string localFileName, string uploadURL, string type)
    {		
		AppManager.Instance.loaderUIController.ShowLoader(true, "Uploading...");		
        int id = AppManager.Instance.userController.currentUser.ID;
        // A clip that is not there fails the upload like a refused one.
        if (!System.IO.File.Exists(localFileName))
        {
            AppManager.Instance.loaderUIController.ShowLoader(false);
            ShowNotification(false);
            yield break;
        }
        byte[] fileData = System.IO.File.ReadAllBytes(localFileName);
        WWWForm form = new WWWForm();
        // The file goes up as form field theFile with MIME type video/mp4, alongside the current
        // user ID and the type letter.
        form.AddBinaryData("theFile", fileData, localFileName, "video/mp4");
        form.AddField("iduserPost", id);
        form.AddField("type", type);

        using UnityWebRequest upload = UnityWebRequest.Post(uploadURL, form);

        upload.useHttpContinue = false;
        upload.SetRequestHeader("Range", "bytes=0-100");

        yield return upload.SendWebRequest();
        while (!upload.isDone)
        {
            yield return null;
        }

        bool result = upload.downloadHandler.text.Equals("se guardo");
		
		AppManager.Instance.loaderUIController.ShowLoader(false);
		
        ShowNotification(result);		
    }

    void OnClickPlay()
    {
        if (!playVideo)
        {
            videoPlayer.Play();
            playVideo = true;

            btnPlay.gameObject.SetActive(false);
            btnPause.gameObject.SetActive(true);
        }
    }

    void OnClickPause()
    {
        if (playVideo)
        {
            videoPlayer.Pause();
            playVideo = false;

            btnPlay.gameObject.SetActive(true);
            btnPause.gameObject.SetActive(false);
        }
    }

    void OnClickUploadEvent()
    {
        // Upload sends type "E" and Save sends "D". Both read the path again from PlayerPrefs
        // instead of using uploadVideoPath.
        StartCoroutine(UploadVideo(PlayerPrefs.GetString("path_video"), AppConstants.APP_UPLOAD_VIDEO_URL, "E"));
    }

    void OnClickUploadDraft()
    {
        StartCoroutine(UploadVideo(PlayerPrefs.GetString("path_video"), AppConstants.APP_UPLOAD_VIDEO_URL, "D"));
    }

    /// <summary>
    /// Restores the paused button state when the clip reaches its end, so Play can be pressed
    /// again.
    /// </summary>
    void EndReached(VideoPlayer vp)
    {
        btnPlay.gameObject.SetActive(true);
        btnPause.gameObject.SetActive(false);
        playVideo = false;
    }
}

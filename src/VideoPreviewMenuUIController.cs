/*
 * Runs the video preview screen: playback with play and pause, deletion of the user's own video,
 * and the comment list with sending. On entry it picks one of two playback paths by the previous
 * app state. Coming from SINGLE_VIDEO_UI, it plays the view's own VideoPlayer by URL through
 * LoadVideo. Otherwise it plays a pooled player, stored per video ID by LoadProfileVideos and
 * chosen by PrepareProfileVideo, through LoadVideoCoroutine. playVideo tracks the play state
 * behind the play and pause buttons, and showCommentList tracks the comment panel; OnExit stops
 * the load, unhooks the listeners and resets both flags for the next entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPreviewMenuUIController : UIBaseController
{
    private VideoPreviewMenuUIView videoPreviewUI;
    private int rawImageOriginWidth;
    private int rawImageOriginHeight;
	private bool playVideo = false;
    private bool showCommentList = true;
	private UserVideo currentUserVideo;

    /// <summary>
    /// Player used on the profile path; while it is null, play and pause act on the view's own
    /// videoPlayer.
    /// </summary>
    private VideoPlayer currentVideoPlaying;
    private Coroutine loadVideoRoutine;
    /// <summary>
    /// Pooled players keyed by video ID; an ID is added once and stays until ClearVideoDictionary.
    /// </summary>
    private Dictionary<string, VideoPlayer> videoPlayerDictionary = new Dictionary<string, VideoPlayer>();

    #region Unity Methods

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        videoPreviewUI = baseView as VideoPreviewMenuUIView;
    }
    #endregion

    #region Override Methods

    public override void OnEnter()
    {
        base.OnEnter();
        Initialize();
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        // Stopping the load coroutine first keeps it from calling Play after the screen has been
        // left.
        if (loadVideoRoutine != null)
        {
            StopCoroutine(loadVideoRoutine);
            loadVideoRoutine = null;
        }
		
        RemoveListener();
        videoPreviewUI.Clean();
        videoPreviewUI.rawImageVideo.texture = null;

        videoPreviewUI.videoPlayer.Stop();
        // Unhooks OnVideoEnd so a pooled player used later does not reset this screen's buttons;
        // clearing the field makes the next entry look the player up again.
        if (currentVideoPlaying != null)
        {
            currentVideoPlaying.loopPointReached -= OnVideoEnd;
            currentVideoPlaying.Stop();
            currentVideoPlaying = null;
        }

		playVideo = false;
        showCommentList = true;
        videoPreviewUI.inputComment.text = "";
    }

    public override void Initialize()
    {
        videoPreviewUI.Init();


        // Coming back from SINGLE_VIDEO_UI selects the URL-based player; any other previous state
        // selects the pooled profile player.
        if (appManager.previousState == UIAppState.SINGLE_VIDEO_UI)
            InitializeVideo();
        else
            InitializeProfileVideo();

        RefreshCommentList();

    }

    #endregion

    #region Public Methods
    public void ClearVideoDictionary()
    {
        // Resets the pool's list for the player prefab and empties the map, so later
        // LoadProfileVideos calls create new entries.
        appManager.poolManager.ResetObjectList(AppConstants.PROFILE_VIDEO_PLAYER_PREFAB);
        videoPlayerDictionary.Clear();
    }

    public void InitializeVideo()
    {
        currentUserVideo = appManager.userController.currentVideo;

		
		int currentID = appManager.userController.currentUser.ID;
		// int.Parse throws FormatException if the video's UserID is not a number.
		int videoUserID = int.Parse(currentUserVideo.UserID);

		// Viewing one's own video sets the profile type to OWN, and that type decides below
		// whether the delete button is shown.
		if ( currentID == videoUserID)
			appManager.SetProfileType(ProfileType.OWN);

        if (currentUserVideo != null)
        {
            videoPreviewUI.videoPlayer.url = currentUserVideo.URL;
            // When Common.Utils.HasVideoURLVersion is true for the URL, the image is turned 180
            // degrees about Y, which shows it mirrored; otherwise its rotation is reset to 0.
            bool isVideoMirrored = Common.Utils.HasVideoURLVersion(currentUserVideo.URL);

            videoPreviewUI.rectRawImageVideo.localEulerAngles = new Vector3 ( 0f, isVideoMirrored ? 180f : 0f, 0f);

        }
        
       
        videoPreviewUI.videoPlayer.Prepare();

        rawImageOriginWidth = Mathf.RoundToInt(videoPreviewUI.rectRawImageVideo.rect.width);
        rawImageOriginHeight = Mathf.RoundToInt(videoPreviewUI.rectRawImageVideo.rect.height);

       

        // Buttons start in the playing state, matching playVideo = true, which is set just before
        // the load coroutine starts.
        videoPreviewUI.btnPlay.gameObject.SetActive(false);
        videoPreviewUI.btnPause.gameObject.SetActive(true);


        var showDelete = appManager.profileType == ProfileType.OWN;
        videoPreviewUI.btnDelete.gameObject.SetActive(showDelete);


        playVideo = true;
        loadVideoRoutine = StartCoroutine(LoadVideo());

        videoPreviewUI.ShowCommentPanel(true);
    }

    public void InitializeProfileVideo()
    {
        currentUserVideo = appManager.userController.currentVideo;


        // A player already chosen by PrepareProfileVideo is kept. Otherwise the current video's ID
        // must already be in the dictionary, or the indexer throws KeyNotFoundException.
        if (currentVideoPlaying == null)
        {
            currentVideoPlaying = videoPlayerDictionary[currentUserVideo.VideoID];
            currentVideoPlaying.Prepare();
        }

		int currentID = appManager.userController.currentUser.ID;
		int videoUserID = int.Parse(currentUserVideo.UserID);

		if ( currentID == videoUserID)
			appManager.SetProfileType(ProfileType.OWN);

        if (currentUserVideo != null)
        {
            bool isVideoMirrored = Common.Utils.HasVideoURLVersion(currentUserVideo.URL);
            videoPreviewUI.rectRawImageVideo.localEulerAngles = new Vector3 ( 0f, isVideoMirrored ? 180f : 0f, 0f);
        }

        rawImageOriginWidth = Mathf.RoundToInt(videoPreviewUI.rectRawImageVideo.rect.width);
        rawImageOriginHeight = Mathf.RoundToInt(videoPreviewUI.rectRawImageVideo.rect.height);

        videoPreviewUI.btnPlay.gameObject.SetActive(false);
        videoPreviewUI.btnPause.gameObject.SetActive(true);

        var showDelete = appManager.profileType == ProfileType.OWN;

        videoPreviewUI.btnDelete.gameObject.SetActive(showDelete);


        playVideo = true;
        loadVideoRoutine = StartCoroutine(LoadVideoCoroutine());

        videoPreviewUI.ShowCommentPanel(true);
    }

    public void LoadProfileVideos(UserVideo userVideo)
    {
        // Duplicate IDs are ignored, so each video gets one pooled player, parented under the
        // view's player, placed at its origin and set to unit scale.
        if (!videoPlayerDictionary.ContainsKey(userVideo.VideoID))
        {
            GameObject go = appManager.poolManager.GetObject(AppConstants.PROFILE_VIDEO_PLAYER_PREFAB);
            VideoPlayer vp = go.GetComponent<VideoPlayer>();
            go.transform.SetParent(videoPreviewUI.videoPlayer.transform);
            go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            go.transform.localScale = Vector3.one;
            vp.url = userVideo.URL;

            videoPlayerDictionary.Add(userVideo.VideoID, vp);
        }
    }

    public void PrepareProfileVideo(UserVideo userVideo)
    {

        // An unknown ID leaves the current player unchanged.
        if (videoPlayerDictionary.ContainsKey(userVideo.VideoID))
        {
            currentVideoPlaying = videoPlayerDictionary[userVideo.VideoID];
            currentVideoPlaying.Prepare();
        }
    }
    #endregion

    #region Private Methods

    private void AddListener()
    {
        videoPreviewUI.btnBack.onClick.AddListener(OnClickBack);
        videoPreviewUI.btnCloseComment.onClick.AddListener(OnClickClose);
        videoPreviewUI.btnPause.onClick.AddListener(OnClickPause);
        videoPreviewUI.btnPlay.onClick.AddListener(OnClickPlay);
        videoPreviewUI.btnSend.onClick.AddListener(OnClickSend);
        videoPreviewUI.btnDelete.onClick.AddListener(OnClickDeleteVideo);
        videoPreviewUI.videoPlayer.loopPointReached += EndReached;
        videoPreviewUI.inputComment.onValueChanged.AddListener(OnInputValueChange);

    }

    private void RemoveListener()
    {
        videoPreviewUI.btnBack.onClick.RemoveListener(OnClickBack);
        videoPreviewUI.btnCloseComment.onClick.RemoveListener(OnClickClose);
        videoPreviewUI.btnPause.onClick.RemoveListener(OnClickPause);
        videoPreviewUI.btnPlay.onClick.RemoveListener(OnClickPlay);
        videoPreviewUI.btnSend.onClick.RemoveListener(OnClickSend);
        videoPreviewUI.btnDelete.onClick.RemoveListener(OnClickDeleteVideo);
        videoPreviewUI.videoPlayer.loopPointReached -= EndReached;
        videoPreviewUI.inputComment.onValueChanged.RemoveListener(OnInputValueChange);
    }

    private void OnInputValueChange(string val)
    {
        // Typing in the comment field reopens the panel if the close button had hidden it.
        if (!showCommentList)
        {
            videoPreviewUI.ShowCommentPanel(true);
            showCommentList = true;

        }
    }

    private void OnClickDeleteVideo()
    {
        PopupController.ShowCommonPopup(TextConstants.POPUP_DELETE_VIDEO, TextConstants.POPUP_DELETE_CONFORMATION_DESC, () =>
        {
            StartCoroutine(DeleteVideoCoroutine());
        });
    }
    private void OnClickBack()
    {
        ShowNextState(appManager.previousState);
    }

    private void OnClickClose()
    {
        if (showCommentList)
        {
            videoPreviewUI.ShowCommentPanel(false);
            showCommentList = false;
        }
    }

    private void OnClickSend()
    {
        SendComments();
    }

    private void OnClickPlay()
    {
        // The flag makes repeated taps do nothing; the pooled player, when set, takes priority
        // over the view's player.
        if (!playVideo)
        {
            if (currentVideoPlaying != null)
                currentVideoPlaying.Play();
            else
                videoPreviewUI.videoPlayer.Play();

            playVideo = true;

            videoPreviewUI.btnPlay.gameObject.SetActive(false);
            videoPreviewUI.btnPause.gameObject.SetActive(true);
        }
    }

    private void OnClickPause()
    {
        if (playVideo)
        {
            if (currentVideoPlaying != null)
                currentVideoPlaying.Pause();
            else
                videoPreviewUI.videoPlayer.Pause();
            
            playVideo = false;

            videoPreviewUI.btnPlay.gameObject.SetActive(true);
            videoPreviewUI.btnPause.gameObject.SetActive(false);
        }
    }

    private void OnVideoEnd(UnityEngine.Video.VideoPlayer vp)
    {
        videoPreviewUI.btnPlay.gameObject.SetActive(true);
        videoPreviewUI.btnPause.gameObject.SetActive(false);
        playVideo = false;
    }

    /// <summary>
    /// Both end handlers put the buttons back in the paused state, so Play can start the video
    /// again.
    /// </summary>
    private void EndReached(UnityEngine.Video.VideoPlayer vp)
	{
        videoPreviewUI.btnPlay.gameObject.SetActive(true);
        videoPreviewUI.btnPause.gameObject.SetActive(false);
        playVideo = false;
	}


    private void SendComments()
    {
        // The callback runs only on a "Done" reply; it then reloads the comments and clears the
        // input field.
        StartCoroutine(SendCommentCoroutine(() =>
        {
            RefreshCommentList();
            videoPreviewUI.inputComment.text = "";
        }));
    }

    private void RefreshCommentList()
    {
        StartCoroutine(LoadCommentsCoroutine());
    }
    #endregion

    #region Coroutines
    private IEnumerator DeleteVideoCoroutine()
    {

        appManager.loaderUIController.ShowLoader(true, "Deleting Video...");

        // Waits 0.1 s after showing the loader before the request is sent.
        yield return new WaitForSeconds(0.1f);

        WWWForm postUserData = new WWWForm();
        postUserData.AddField("videoIdPost", currentUserVideo.VideoID);

        UnityWebRequest videoData = UnityWebRequest.Post(AppConstants.APP_DELETE_VIDEOS_URL, postUserData);
        yield return videoData.SendWebRequest();

        appManager.loaderUIController.ShowLoader(false);

        // Any request error shows the error popup and the screen stays. On success the profile
        // screen is told a video was deleted, and confirming the popup goes back to the previous
        // state.
        if (!string.IsNullOrEmpty(videoData.error))
        {
            PopupController.ShowConfirmPopup(TextConstants.POPUP_ERROR, TextConstants.POPUP_DELETE_ERROR_DESC);
        }
        else {
            appManager.profileMenuUIController.SetHasVideoDeleted(true);
            PopupController.ShowConfirmPopup(TextConstants.POPUP_SUCCESS, TextConstants.POPUP_DELETE_SUCCESS_DESC, () =>
            {
                OnClickBack();
            });
        }

    }
    private IEnumerator LoadVideoCoroutine()
    {
        
        currentVideoPlaying.loopPointReached += OnVideoEnd;
        if (currentVideoPlaying == null)
            yield break;

        if (!currentVideoPlaying.isPrepared)
        {
            currentVideoPlaying.Prepare();
        }

        // Polls once per frame until the player is prepared, then plays it and shows its texture
        // in the raw image.
        while (!currentVideoPlaying.isPrepared)
        {
            yield return null;
        }

        currentVideoPlaying.Play();
        videoPreviewUI.rawImageVideo.texture = currentVideoPlaying.texture;
            float videoWidth = 0, videoHeight = 0;

            // Clip source: the ratio is width over height for portrait or square clips and height
            // over width for landscape ones, so 1920x1080 gives 1080/1920 = 0.5625.
            if (currentVideoPlaying.source == VideoSource.VideoClip)
            {
                videoWidth = currentVideoPlaying.clip.width;
                videoHeight = currentVideoPlaying.clip.height;

                float ratio = videoWidth / videoHeight;

                if (videoWidth > videoHeight)
                {
                    ratio = videoHeight / videoWidth;
                }

                videoPreviewUI.arfRawImageVideo.aspectRatio = ratio;
            }
            else
            {
                Texture videoTexture = currentVideoPlaying.texture;
                float screenW = Screen.width;
                float screenH = Screen.height;

                // URL source: each dimension is raised to at least the screen's, so a 720x1280
                // texture on a 1080x1920 screen gives 1080x1920 and a ratio of 0.5625. Landscape
                // and square are judged on the texture itself.
                videoWidth = videoTexture.width > screenW ? videoTexture.width : screenW;
                videoHeight = videoTexture.height > screenH ? videoTexture.height : screenH;

                bool isLandscape = videoTexture.width > videoTexture.height;
                bool isSquare = videoTexture.width == videoTexture.height;

                float ratio = videoWidth / videoHeight;

                if (isLandscape)
                {
                    ratio = videoHeight / videoWidth;
                }
                else if (isSquare)
                {
                    ratio = videoWidth / videoHeight;
                }

                currentVideoPlaying.aspectRatio = VideoAspectRatio.NoScaling;
                // Landscape or square video fits inside the parent; portrait video envelopes it,
                // filling the parent and cropping what overflows.
                videoPreviewUI.arfRawImageVideo.aspectMode = isLandscape || isSquare ? AspectRatioFitter.AspectMode.FitInParent : AspectRatioFitter.AspectMode.EnvelopeParent;
                videoPreviewUI.arfRawImageVideo.aspectRatio = ratio;
            }

            // Hides the loader once sizing is done.
            appManager.loaderUIController.ShowLoader(false);
    }

    private IEnumerator LoadVideo()
    {
        // Depends on the Prepare call made in InitializeVideo; this loop waits one frame at a time
        // until the player is ready.
        while (!videoPreviewUI.videoPlayer.isPrepared)
        {
            yield return null;
        }

        videoPreviewUI.videoPlayer.Play();

        videoPreviewUI.rawImageVideo.texture = videoPreviewUI.videoPlayer.texture;
        float videoWidth = 0, videoHeight = 0;

        if (videoPreviewUI.videoPlayer.source == VideoSource.VideoClip)
        {
            videoWidth = videoPreviewUI.videoPlayer.clip.width;
            videoHeight = videoPreviewUI.videoPlayer.clip.height;

            float ratio = videoWidth / videoHeight;

            if (videoWidth > videoHeight)
            {
                ratio = videoHeight / videoWidth;
            }

            videoPreviewUI.arfRawImageVideo.aspectRatio = ratio;
        }
        else
        {
            // URL source uses the raw texture size with the same landscape inversion as the clip
            // case, without the screen-size floor.
            Texture videoTexture = videoPreviewUI.videoPlayer.texture;
            videoWidth = videoTexture.width;
            videoHeight = videoTexture.height;

            float ratio = videoWidth / videoHeight;

            if (videoWidth > videoHeight)
            {
                ratio = videoHeight / videoWidth;
            }

            videoPreviewUI.arfRawImageVideo.aspectRatio = ratio;
        }
    }



    #endregion

    #region Server Queries
    private IEnumerator SendCommentCoroutine(UnityAction callback = null)
    {
        WWWForm postCommentData = new WWWForm();
        postCommentData.AddField("userIdPost", appManager.userController.currentUser.ID);
        postCommentData.AddField("commentPost", videoPreviewUI.inputComment.text);
        postCommentData.AddField("videoIdPost", currentUserVideo.VideoID);

        WWW upload = new WWW(AppConstants.APP_ADD_COMMENTS_URL, postCommentData);
        yield return upload;

        if (upload.text == "Done")
        {
            Debug.Log("Done");
            callback?.Invoke();
        }
        else
        {
            Debug.Log("Fail: " + upload.text);
        }
    }

    private IEnumerator LoadCommentsCoroutine()
    {

        // The pool's comment-item list is reset before each fetch.
        appManager.poolManager.ResetObjectList(AppConstants.COMMENT_ITEM_PREFAB);

        WWWForm postCommentData = new WWWForm();
        postCommentData.AddField("videoIdPost", currentUserVideo.VideoID);

        WWW commentsData = new WWW(AppConstants.APP_GET_COMMENTS_URL, postCommentData);
        yield return commentsData;

        var result = commentsData.text;

        // The reply is split into ';'-separated records, and the reply "0" means no comments.
        // Otherwise the first record's "NumComments:" value gates the loop, and every non-empty
        // record, the first one included, becomes one CommentItemView built from its Username,
        // Comment and Picture values.
        string[] lines = result.Split(';');

        if (result == "0")
        {
            Debug.Log("No hay elementos");
        }
        else
        {
            
            // Convert.ToInt32 throws FormatException if the parsed count is not numeric.
            int numComments = Convert.ToInt32(UserDataController.Parse(lines[0], "NumComments:"));


            if (numComments > 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (!string.IsNullOrEmpty(lines[i]))
                    {
                        var commentObject = appManager.poolManager.GetObject(AppConstants.COMMENT_ITEM_PREFAB);
                        commentObject.transform.SetParent(videoPreviewUI.rectCommentContent);
                        commentObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                        commentObject.transform.localScale = Vector3.one;

                        var name = UserDataController.Parse(lines[i], "Username:");
                        var comment = UserDataController.Parse(lines[i], "Comment:");
                        var path = UserDataController.Parse(lines[i], "Picture:");

                        commentObject.GetComponent<CommentItemView>().Setup(name, comment, path);
                    }
                }
            }

        }
    }
    #endregion
}

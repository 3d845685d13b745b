/*
 * Plays one user's clip full-screen, fills five progress stars as it runs, and lets the viewer
 * drag a crosshair to shoot and stop it early. Players come from a dictionary keyed by video ID:
 * LoadTopTenVideos fills it from the pool, PrepareTopTenVideo may pick and prepare one ahead, and
 * LoadVideo falls back to the dictionary entry for the user controller's current video. OnUpdate
 * derives the live star fill from the clip time. A shot or the clip's end posts the share watched
 * as a score, runs the star rating animation and returns to the video state. Clean resets the
 * counters and view between visits.
 */
using Common;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class SingleVideoMenuUIController : UIBaseController
{
    #region Variables

    /// <summary>
    /// Dictionary to save all the prepared videos
    /// </summary>
    private Dictionary<string, VideoPlayer > videoPlayerDictionary = new Dictionary<string, VideoPlayer>();

    /// <summary>
    /// View of this menu
    /// </summary>
    private SingleMenuUIView singleView;

    /// <summary>
    /// Determines to call the shooting coroutine
    /// </summary>
    private bool startAim;

    /// <summary>
    /// Start index of the star container
    /// </summary>
    private int starIndex;

    /// <summary>
    /// The value to determine the star 
    /// </summary>
    private float rateTime;

    /// <summary>
    /// A counter to adjust the star measure
    /// </summary>
    private int count;

    /// <summary>
    /// Boolean to determine if user shooted 
    /// </summary>
    private bool hasShootUser;

    /// <summary>
    /// Fill measure in star
    /// </summary>
    private float fillAmount;

    /// <summary>
    /// User ID user
    /// </summary>
    private string userID;

    /// <summary>
    /// Url of the video
    /// </summary>
    private string videoURL;

    /// <summary>
    /// ID of the Video
    /// </summary>
    private string videoID;

    /// <summary>
    /// Model of the current Video (user)
    /// </summary>
    private UserVideo currentUserVideo;

    /// <summary>
    /// Current video playing (user)
    /// </summary>
    private VideoPlayer currentVideoPlaying;

    /// <summary>
    /// Value of the Video Rate
    /// </summary>
    private float starValue;

    #endregion

    #region Unity LifeCycle
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The cast yields null when the base view is of another type, and every later use of
        // singleView depends on it.
        singleView = baseView as SingleMenuUIView;
        singleView.Init();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Nothing is tracked until PrepareTopTenVideo or LoadVideo assigns a player.
        if (currentVideoPlaying == null)
            return;

        if (currentVideoPlaying.isPlaying)
        {
            // Each of the five stars covers one fifth of the clip's length.
            float videoLength = (float)currentVideoPlaying.length;
            float currentTime = (float)currentVideoPlaying.time;
            float ratio = currentTime / videoLength;
            // Example: a 10 s clip gives fillTime 2. At 4.3 s with starIndex 1, 4.3 > 4 marks star
            // 1 full and moves on to star 2. Only one star can advance per frame.
            float fillTime = videoLength / 5;
            this.rateTime = currentTime;
            if (this.rateTime > (starIndex + 1) * fillTime)
            {
                singleView.SetStarFill(starIndex, 1);
                starIndex++;
                fillAmount = 0;
            }

            // Fraction of the current star's segment that has played. At 4.3 s on star 2 it is
            // (4.3 - 4) / 2 = 0.15, which gives a half star. Below 0.1 and between 0.5 and 0.6,
            // fillAmount keeps its last value, and after a star completes that value is 0.
            float pointer = (this.rateTime - (starIndex * fillTime)) / fillTime;
            if (pointer <= 1)
            {
                if (pointer >= 0.1 && pointer <= 0.5)
                    fillAmount = 0.5f;
                else if (pointer > 0.6f)
                    fillAmount = 1f;


                singleView.SetStarFill(starIndex, fillAmount);
            }
            // Whole stars passed plus the partial one, e.g. 2 + 0.5 = 2.5. OnEndDrag hands this to
            // ShowVFX.
            starValue = fillAmount + starIndex;
            // The timer gets the fraction of the clip played, not the seconds held in rateTime.
            singleView.SetTimer(ratio);
        }
    }


    #endregion

    #region Base Class
    public override void OnEnter()
    {
        base.OnEnter();
        // Initialize runs before AddListener, so the view is reset and the clip is loading before
        // any button or drag can fire.
        Initialize();
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        RemoveListener();
        singleView.Clean();
        // With includeVideo left true, the current player is unsubscribed, stopped and set to
        // null. The next entry therefore picks its player again.
        Clean();
    }

    public override void Initialize()
    {
        // Passing false keeps a player already set by PrepareTopTenVideo, because LoadVideo only
        // consults the dictionary when currentVideoPlaying is null.
        Clean(false);
        currentUserVideo = appManager.userController.currentVideo;
        singleView.Init();
        LoadVideo();
    }
    #endregion

    #region Functions

    public void ClearVideoDictionary()
    {
        // After the pool reset and the Clear, LoadTopTenVideos takes new pool objects for every
        // ID.
        appManager.poolManager.ResetObjectList(AppConstants.SINGEL_VIDEO_PLAYER_PREFAB);
        videoPlayerDictionary.Clear();
    }

    public void LoadTopTenVideos(UserVideo userVideo)
    {
        // A repeated VideoID is ignored, so the first URL registered for it stays.
        if (!videoPlayerDictionary.ContainsKey(userVideo.VideoID))
        {
            GameObject go = appManager.poolManager.GetObject(AppConstants.SINGEL_VIDEO_PLAYER_PREFAB);
            VideoPlayer videoPlayer = go.GetComponent<VideoPlayer>();
            // Each player sits under the view's own video player at zero offset and unit scale.
            go.transform.SetParent(singleView.videoPlayer.transform);
            go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            go.transform.localScale = Vector3.one;
            videoPlayer.url = userVideo.URL;
            videoPlayerDictionary.Add(userVideo.VideoID, videoPlayer);
        }
    }

    public void PrepareTopTenVideo(UserVideo userVideo)
    {
        // An ID that was never loaded is ignored and leaves the current player unchanged.
        if (videoPlayerDictionary.ContainsKey(userVideo.VideoID))
        {
            currentVideoPlaying = videoPlayerDictionary[userVideo.VideoID];
            currentVideoPlaying.Prepare();
        }
    }

    private void AddListener()
    {
        singleView.btnBack.onClick.AddListener(OnClickBack);
        singleView.btnRecord.onClick.AddListener(OnClickRecord);
        singleView.btnComment.onClick.AddListener(OnClickComment);
        singleView.btnProfile.onClick.AddListener(OnClickProfile);
        Utils.AddListener(singleView.crosshairEventTrigger, EventTriggerType.BeginDrag, OnBeginDrag);
        Utils.AddListener(singleView.crosshairEventTrigger, EventTriggerType.Drag, OnDrag);
        Utils.AddListener(singleView.crosshairEventTrigger, EventTriggerType.EndDrag, OnEndDrag);
        // Only the view's player is hooked here. PlayVideo hooks the per-clip player.
        singleView.videoPlayer.loopPointReached += OnVideoEnd;
    }

    private void RemoveListener()
    {
        singleView.btnBack.onClick.RemoveListener(OnClickBack);
        singleView.btnRecord.onClick.RemoveListener(OnClickRecord);
        singleView.btnComment.onClick.RemoveListener(OnClickComment);
        singleView.btnProfile.onClick.RemoveListener(OnClickProfile);
        Utils.RemoveListener(singleView.crosshairEventTrigger, EventTriggerType.BeginDrag, OnBeginDrag);
        Utils.RemoveListener(singleView.crosshairEventTrigger, EventTriggerType.Drag, OnDrag);
        Utils.RemoveListener(singleView.crosshairEventTrigger, EventTriggerType.EndDrag, OnEndDrag);
        singleView.videoPlayer.loopPointReached -= OnVideoEnd;
    }

    private void Clean(bool includeVideo = true)
    {
        singleView.rawImageVideo.texture = null;
        singleView.videoPlayer.Stop();
        // Initialize passes false here, so a player chosen before entering survives the reset.
        if (includeVideo && currentVideoPlaying != null)
        {
            currentVideoPlaying.loopPointReached -= OnVideoEnd;
            currentVideoPlaying.Stop();
            currentVideoPlaying = null;
        }
        
        singleView.SetTimer(0);
        singleView.ResetCrosshair();
        singleView.ResetStars();
        singleView.ResetParticle();
        // Resetting these makes OnUpdate restart at star 0 and makes OnVideoEnd treat the next
        // clip as not shot.
        count = 0;
        starIndex = 0;
        rateTime = 0;
        fillAmount = 0;
        hasShootUser = false;
    }
    #endregion

    #region Button Listener
    private void OnClickComment()
    {
        appManager.SetProfileType(ProfileType.VISITOR);
        ShowNextState(UIAppState.VIDEO_PREVIEW_UI);
    }

    private void OnClickProfile()
    {
        appManager.userController.SetVisitorID(userID);
        ShowNextState(UIAppState.PROFILE_UI);
        appManager.SetProfileType(ProfileType.VISITOR);
    }

    private void OnClickRecord()
    {
        ShowNextState(UIAppState.RECORD_UI);
    }

    private void OnClickBack()
    {
        singleView.ResetParticle();
        // From the video, preview or record states, the video menu preloads its current video
        // before switching. Any other previous state is shown again directly.
        switch (appManager.previousState)
        {
            case UIAppState.VIDEO_UI:
            case UIAppState.VIDEO_PREVIEW_UI:
            case UIAppState.RECORD_UI:
                appManager.videoMenuUIController.PreloadCurrentVideo(() => ShowNextState(UIAppState.VIDEO_UI, 2));
                break;
            default:
                ShowNextState(appManager.previousState, 2);
                break;
        }

    }
    #endregion

    #region Event Listener

    private void OnBeginDrag(PointerEventData evendata)
    {
        // OnDrag and OnEndDrag act only after a drag has begun on the crosshair trigger.
        startAim = true;
        singleView.MoveCrossHair(true, false, 0.25f);
    }

    private void OnDrag(PointerEventData evendata)
    {
        if (startAim)
        {
            // The pointer's screen position is mapped through the UI camera, and the resulting
            // depth is replaced by a fixed z.
            Vector3 pos = appManager.uiCamera.ScreenToWorldPoint(evendata.position);
            pos.z = 100;
            singleView.rectCrosshair.transform.position = pos;
        }
    }

    private void OnEndDrag(PointerEventData evendata)
    {
        if(startAim)
        {
            // hasShootUser is set before the chain starts. When the rating animation ends and
            // calls OnVideoEnd, it goes straight to the video state without posting a second
            // score.
            hasShootUser = true;
            startAim = false;
            singleView.MoveCrossHair(false, false, 0f);
            // Pausing freezes the clip time, which PostScoreToServerCoroutine reads immediately as
            // the shot moment.
            currentVideoPlaying.Pause();
            StartCoroutine(PostScoreToServerCoroutine());
            singleView.ShowVFX(() => { 
                ShowStarRatingAnimation(() => OnVideoEnd(currentVideoPlaying)); 
            }, starValue);
        }
    }

    private void OnVideoEnd(VideoPlayer vp)
    {
        // The clip ran out unshot. The score is posted at roughly the full length, and isPerfect
        // makes the rating show all five stars.
        if (!hasShootUser)
        {
            StartCoroutine(PostScoreToServerCoroutine());
            ShowStarRatingAnimation(() => GoToVideoState(), true);
        }
        else
        {
            GoToVideoState();
        }
        
    }

    private void GoToVideoState()
    {
        appManager.videoMenuUIController.PreloadCurrentVideo(() => ShowNextState(UIAppState.VIDEO_UI, 2));
    }
    #endregion

    #region Load Info 

    private void LoadVideo()
    {
        appManager.loaderUIController.ShowLoader(true);
        userID = currentUserVideo.UserID;
        videoURL = currentUserVideo.URL;
        videoID = currentUserVideo.VideoID;
        singleView.SetName(currentUserVideo.UserName);
        if (currentVideoPlaying == null)
        {
            // Needs the dictionary to hold this ID already. Otherwise the indexer throws
            // KeyNotFoundException.
            currentVideoPlaying = videoPlayerDictionary[videoID];
            currentVideoPlaying.Prepare();
        }
        // Both coroutines run side by side. The loader shown above is hidden by PlayVideo once
        // playback starts.
        StartCoroutine(PlayVideo());
        StartCoroutine(LoadImage(currentUserVideo));
    }
    /// <summary>
    /// Posts the current video ID, parses the reply into a new UserVideo stored as the user
    /// controller's current video, then plays the URL through the view's own player.
    /// </summary>
    private IEnumerator LoadVideoCoroutine()
    {
        appManager.loaderUIController.ShowLoader(true);
        WWWForm form = new WWWForm();
        form.AddField("videoIdPost", currentUserVideo.VideoID);
        UnityWebRequest videoData = UnityWebRequest.Post(AppConstants.APP_INFO_SHOOT_URL, form);
        videoData.useHttpContinue = false;
        yield return videoData.SendWebRequest();
        string response = videoData.downloadHandler.text;
        string url = UserDataController.Parse(response, "URL:");
        string id = UserDataController.Parse(response, "UserID:");
        string picture = UserDataController.Parse(response, "Picture:");
        string videoID = UserDataController.Parse(response, "ID:");
        string userName = UserDataController.Parse(response, "UserName:");
        userID = currentUserVideo.UserID;
        videoURL = currentUserVideo.URL;
        this.videoID = currentUserVideo.VideoID;
        UserVideo userVideo = new UserVideo();
        userVideo.UserID = id;
        userVideo.UserName = userName;
        userVideo.VideoID = videoID;
        userVideo.URL = url;
        userVideo.UserProfilePicture = picture;
        appManager.userController.SetCurrentUserVideo(userVideo);
        singleView.videoPlayer.url = videoURL;
        singleView.videoPlayer.Prepare();
        singleView.SetName(userName);
        StartCoroutine(PlayVideo());
        StartCoroutine(LoadImage(currentUserVideo));
        yield return null;
    }

    private IEnumerator PlayVideo()
    {
        bool urlVersion = Utils.HasVideoURLVersion(currentUserVideo.URL);
        // A 180-degree turn about Y mirrors the video image horizontally when
        // Utils.HasVideoURLVersion reports true for the URL.
        singleView.rawImageVideo.rectTransform.localEulerAngles = new Vector3(0, urlVersion ? 180 : 0);
        currentVideoPlaying.loopPointReached += OnVideoEnd;
        if (currentVideoPlaying == null)
            yield break;

        if (!currentVideoPlaying.isPrepared)
            currentVideoPlaying.Prepare();

        // Waits one frame at a time until the player reports it is prepared.
        while (!currentVideoPlaying.isPrepared)    
        {
            yield return null;
        }
        currentVideoPlaying.Play();

        singleView.rawImageVideo.texture = currentVideoPlaying.texture;
        float width = 0;
        float height = 0;
        // For a clip source, the ratio is always short side over long side: 1920x1080 and 720x1280
        // both give 0.5625.
        if (currentVideoPlaying.source == VideoSource.VideoClip)
        {
            width = currentVideoPlaying.clip.width;
            height = currentVideoPlaying.clip.height;
            float ratio = width / height;
            if (width > height)
                ratio = height / width;
            singleView.asfVideo.aspectRatio = ratio;
        }
        else
        {
            // For a URL source, each dimension is the larger of the texture's and the screen's. On
            // a 1080x1920 screen, a 1280x720 texture gives 1920 / 1280 = 1.5 with FitInParent. A
            // 720x1280 texture gives 1080 / 1920 = 0.5625 with EnvelopeParent.
            Texture vTexture = currentVideoPlaying.texture;
            float screenWidth = UnityEngine.Screen.width;
            float screenHeight = UnityEngine.Screen.height;
            width = vTexture.width > screenWidth ? vTexture.width : screenWidth;
            height = vTexture.height > screenHeight ? vTexture.height : screenHeight;
            bool isHorizontal = vTexture.width > vTexture.height;
            bool isSquare = vTexture.width == vTexture.height;
            float ratio = width / height;
            if (isHorizontal)
                ratio = height / width;
            else if (isSquare)
                ratio = width / height;
            currentVideoPlaying.aspectRatio = VideoAspectRatio.NoScaling;
            singleView.asfVideo.aspectMode = isHorizontal || isSquare ? AspectRatioFitter.AspectMode.FitInParent : AspectRatioFitter.AspectMode.EnvelopeParent;
            singleView.asfVideo.aspectRatio = ratio;
        }
        appManager.loaderUIController.ShowLoader(false);
    }

    private IEnumerator LoadImage(UserVideo userVideo)
    {
        User user = appManager.userController.currentUser;
        // The signed-in user's own picture is cached as their name plus "Profile" under their data
        // folder. Another user's picture goes under Visitor/<their ID>/, named after the URL's
        // file name without its extension.
        bool isUser = user.ID.ToString() == userVideo.UserID;
        string userName = isUser ? user.UserName : userVideo.UserName;
        string url = isUser ? user.UserProfilePicture : userVideo.UserProfilePicture;
        string path = AppConstants.USER_DATA_PATH + user.ID + "/";
        string fileName = userName + "Profile";
        string userProfilePath = path + fileName + AppConstants.IMG_EXTENTION_PNG;
        string visitorPath = "Visitor/" + userVideo.UserID + "/";
        string visitorProfilePath = isUser ? path : AppConstants.USER_DATA_PATH + visitorPath;
        string visitorFileName = isUser ? fileName : System.IO.Path.GetFileNameWithoutExtension(url) ;
        // Downloads only when the cached PNG is absent. A failed request ends the coroutine
        // without setting any image.
        if (!Utils.IsFileExisting(isUser ? userProfilePath : visitorProfilePath + visitorFileName + AppConstants.IMG_EXTENTION_PNG))
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            if (string.IsNullOrEmpty(www.error))
            {
                Utils.WriteTexture(visitorProfilePath, visitorFileName, www.downloadHandler.data);
            }
            else
                yield break;
        }

        // Waits one frame end after the possible write before reading the file back.
        yield return new WaitForEndOfFrame();
        Texture2D texture = Utils.ReadTexture(visitorProfilePath, visitorFileName);
        float width = texture.width;
        float height = texture.height;
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0, 0));
        singleView.SetImageProfile(sprite, width, height);
    }

    private IEnumerator PostScoreToServerCoroutine()
    {
        float videoDuration = (float)currentVideoPlaying.length;
        float videoProgress = (float)currentVideoPlaying.time;
        // Score is the percent of the clip played. Stopping at 3 s of 12 s gives 25.
        float score = (videoProgress / videoDuration) * 100;
        // Formatted with a dot as the decimal separator, whatever the device's culture.
        string scoreString = score.ToString(System.Globalization.CultureInfo.InvariantCulture);
        yield return null;
        WWWForm form = new WWWForm();
        form.AddField("videoIdPost", currentUserVideo.VideoID);
        form.AddField("scorePost", scoreString);
        form.AddField("userIdPost", appManager.userController.currentUser.ID);
        using UnityWebRequest www = UnityWebRequest.Post(AppConstants.APP_INSERT_SCORE_URL, form);
        www.useHttpContinue = false;
        yield return www.SendWebRequest();
        if (!www.isDone)
            yield return null;
    }

    /// <summary>
    /// Used for the final rating. Stars whose segment has fully passed are set full. The first
    /// unfinished star gets 0.5 or 1 by the same thresholds as OnUpdate, and the loop stops there.
    /// activeIndex ends as the last star that is full or at least 10% through, or -1 if there is
    /// none. Example: 5 s of 10 s fills stars 0 and 1, gives star 2 a half fill, and sets
    /// activeIndex to 2.
    /// </summary>
    private void SetRateStarFill(float videoTime, float videoLength, out int activeIndex)
    {
        activeIndex = -1;
        float fillTime = videoLength / 5;
        for (int i = 0; i < singleView.imgRateStars.Length; i++)
        {
            if (videoTime > (i + 1) * fillTime)
            {
                singleView.SetRateStarFill(i, 1);
                fillAmount = 0;
                activeIndex = i;
            }
            else
            {
                float pointer = (videoTime - (i * fillTime)) / fillTime;
                if (pointer <= 1)
                {
                    if (pointer >= 0.1f && pointer <= 0.5f)
                        fillAmount = 0.5f;
                    else if (pointer > 0.6f)
                        fillAmount = 1f;
                    singleView.SetRateStarFill(i, fillAmount);
                    if (pointer >= 0.1f)
                        activeIndex = i;
                    break;
                }
            }
        }
    }

    #endregion

    #region Animation

    private void ShowStarRatingAnimation(UnityAction callback = null, bool isPerfect = false)
    {
        StartCoroutine(StarAnimationCoroutine(callback, isPerfect));
    }

    private IEnumerator StarAnimationCoroutine(UnityAction callback = null, bool isPerfect = false)
    {
        AudioManager.Instance.play_sfx("Audio/SFX/rate", Vector3.zero, 0f);
        // A perfect rating uses 10 of 10. Star 4 then has a pointer of exactly 1, so it fills
        // completely and activeIndex becomes 4.
        float videoDuration = isPerfect ? 10 : (float)currentVideoPlaying.length;
        float videoTime = isPerfect ? 10 : (float)currentVideoPlaying.time;
        int activeIndex = -1;
        SetRateStarFill(videoTime, videoDuration, out activeIndex);
        singleView.ResetStarAlpha();
        // After a 1 s lead-in, the stars fade in one by one 0.6 s apart. Only stars up to
        // activeIndex get a sound and particles. The callback fires about 4 s after the lead-in
        // starts.
        float startTimer = 0.6f;

        AudioManager.Instance.play_sfx("Audio/SFX/rate", Vector3.zero, 0f);
        singleView.canvasGroupStars.DOFade(1, 0.4f);
        yield return new WaitForSeconds(1f);
        singleView.imgRateStars[0].DOFade(1, startTimer);
        if (activeIndex >= 0)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0f);
            singleView.ShowParticle(0);
        }
        yield return new WaitForSeconds(startTimer);
        singleView.imgRateStars[1].DOFade(1, startTimer);
        if (activeIndex >= 1)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0f);
            singleView.ShowParticle(1);
        }
        yield return new WaitForSeconds(startTimer);
        singleView.imgRateStars[2].DOFade(1, startTimer);
        if (activeIndex >= 2)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0f);
            singleView.ShowParticle(2);
        }
        yield return new WaitForSeconds(startTimer);
        singleView.imgRateStars[3].DOFade(1, startTimer);
        if (activeIndex >= 3)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0f);
            singleView.ShowParticle(3);
        }
        yield return new WaitForSeconds(startTimer);
        singleView.imgRateStars[4].DOFade(1, startTimer);
        if (activeIndex >= 4)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0f);
            singleView.ShowParticle(4);
        }
        yield return new WaitForSeconds(startTimer);
        // The callback runs before the stars fade out over 0.2 s.
        if (callback != null)
            callback.Invoke();
        singleView.canvasGroupStars.DOFade(0, 0.2f);
    }

    #endregion
}

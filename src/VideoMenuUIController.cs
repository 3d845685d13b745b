/*
 * Plays a queue of event videos one at a time, lets the user drag a crosshair to stop the current
 * clip, and turns the time played into a five-star rating that is animated and posted to a server.
 * LoadEventVideoCoroutine fills eventsVideoList from pooled players, and it must finish before
 * OnEnter, whose Initialize reads that list to start the first clip. Each frame OnUpdate fills
 * stars and the timer from the playing clip. A clip ends either at its loop point, scored 100, or
 * on drag end, scored by the fraction played; both paths set hasShootUser so a clip is scored
 * once, then PlayNextVideo advances currentVideoIndex.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoMenuUIController:UIBaseController
{ 
    #region VARIABLES
    /// <summary>
    /// False only while LoadEventVideoCoroutine is building the list.
    /// </summary>
    private bool                    isFinishedLoadingVideo  = true;

    private VideoMenuUIView         videoMenuView;
    private IEnumerator             videoEnumerator;
    private bool                    startAim;
    /// <summary>
    /// Zero-based star that OnUpdate is currently filling; reset per clip.
    /// </summary>
    private int                     starIndex;
    private float                   rateTime;
    private int                     numVideos;

    private int                     count;

    /// <summary>
    /// One pooled player per entry of userEventVideos, in enumeration order. currentVideoIndex
    /// indexes both this list and GetUserEventVideo, so the two must line up position by position.
    /// </summary>
    private List<VideoPlayer>       eventsVideoList         = new List<VideoPlayer>();
    private string[]                playList;
    /// <summary>
    /// Set once the current clip has been scored, by either a drag or reaching its end;
    /// ResetVideoProperties clears it for the next clip.
    /// </summary>
    private bool                    hasShootUser;
    /// <summary>
    /// Shared by OnUpdate and SetRateStarFill, so a partial star that falls into a threshold gap
    /// keeps the last value either method set.
    /// </summary>
    private float                   fillAmount;
    private VideoPlayer             currentVideoPlaying;
    private int                     currentVideoIndex;
    /// <summary>
    /// Whole stars plus the partial fill, e.g. 1.5; OnEndDrag passes it to ShowVFX.
    /// </summary>
    private float                   starValue;
    #endregion

    #region PROPERTIES
    public bool IsFinishLoadingVideo                        { get { return isFinishedLoadingVideo;} }     

    #endregion

    #region UNITY METHODS
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The view must be cast and initialised here, before OnEnter or any listener uses it.
        videoMenuView = baseView as VideoMenuUIView;
        videoMenuView.Init();
    }

    public void ResetVideoIndex()
    {
        currentVideoIndex = 0;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // A paused clip, as after a shot, fails isPlaying, so the stars and timer freeze where the
        // shot landed.
        if (currentVideoPlaying != null && currentVideoPlaying.isPlaying)
        {
            float videoLength           = (float) currentVideoPlaying.length;
            float videoTime             = (float) currentVideoPlaying.time;
            float ratio                 = videoTime/videoLength;
            // Each star covers a fifth of the clip, e.g. 4 s of a 20 s clip.
            float starRatio             = videoLength / 5;

            rateTime                    = videoTime;

            //Set star rates
            if (rateTime > (starIndex + 1) * starRatio)
            {
                //complete star
                videoMenuView.SetStarFill(starIndex, 1);
                // At most one star completes per frame. At 9 s of a 20 s clip, star 0 completes
                // and starIndex becomes 1; the next frame completes star 1.
                starIndex++;
                fillAmount = 0;
            }

            // Time already spent inside the current star, e.g. at 5 s with starIndex 1 and
            // starRatio 4 this is 1 s.
            float starRateTime = rateTime - starIndex * starRatio;
            
            //partial star
            float starTime              = starRateTime / starRatio;

            // Above 1 the frame is still catching up on whole stars, so no partial fill is drawn.
            if(starTime <= 1)
            {
                // 1 s of a 4 s star gives 0.25, which draws half a star; 3 s gives 0.75, which
                // draws a full one. Below 0.1 or between 0.5 and 0.6, fillAmount keeps its
                // previous value.
                if (starTime >= 0.1f && starTime <= 0.5f)
                {
                    fillAmount          = 0.5f;
                }
                else if (starTime > 0.6f)
                {
                    fillAmount          = 1;                    
                }

                videoMenuView.SetStarFill(starIndex, fillAmount);
            }

            starValue                   = fillAmount + starIndex;
            // The ratio runs from 0 to 1 over the clip.
            videoMenuView.SetTimer(ratio);
        }
    } 
    #endregion

    #region OVERRIDE METHODS
    public override void OnEnter()
    {
        base.OnEnter();
        Initialize();
        // Listeners are added after Initialize, so the first clip is already starting when buttons
        // become live.
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        RemoveListener();
        videoMenuView.Clean();
        // Stopping coroutines here also drops pending star animations, so their callbacks, which
        // can start the next clip, are not run after leaving.
        StopAllCoroutines();
        Clean();
    }

    public override void Initialize()
    {
        // Clean stops and detaches any previous clip before a new one starts. Clean leaves
        // currentVideoIndex alone, so re-entering resumes at the same position unless the list was
        // reloaded.
        Clean();
        LoadUserProfilePicture();
        InitializeVideo();
        
    }

    private void AddListener()
    {
        videoMenuView.btnBack.onClick.AddListener(OnClickBack);
        videoMenuView.btnTopTen.onClick.AddListener(OnClickTopTen);
        videoMenuView.btnProfile.onClick.AddListener(OnClickProfile);
        videoMenuView.btnRecord.onClick.AddListener(OnClickeRecord);
        videoMenuView.btnResetVote.onClick.AddListener(OnClickResetVotes);
        videoMenuView.btnVisitorProfile.onClick.AddListener(OnClickVisitorProfile);

        Common.Utils.AddListener(videoMenuView.crosshairEventTrigger, EventTriggerType.BeginDrag,   OnBeginDrag);
        Common.Utils.AddListener(videoMenuView.crosshairEventTrigger, EventTriggerType.Drag,        OnDrag);
        Common.Utils.AddListener(videoMenuView.crosshairEventTrigger, EventTriggerType.EndDrag,     OnEndDrag);

    }

    /// <summary>
    /// Must mirror AddListener exactly, or handlers would be registered twice on the next entry.
    /// </summary>
    private void RemoveListener()
    {
        videoMenuView.btnBack.onClick.RemoveListener(OnClickBack);
        videoMenuView.btnTopTen.onClick.RemoveListener(OnClickTopTen);
        videoMenuView.btnProfile.onClick.RemoveListener(OnClickProfile);
        videoMenuView.btnRecord.onClick.RemoveListener(OnClickeRecord);
        videoMenuView.btnResetVote.onClick.RemoveListener(OnClickResetVotes);
        videoMenuView.btnVisitorProfile.onClick.RemoveListener(OnClickVisitorProfile);

        Common.Utils.RemoveListener(videoMenuView.crosshairEventTrigger, EventTriggerType.BeginDrag, OnBeginDrag);
        Common.Utils.RemoveListener(videoMenuView.crosshairEventTrigger, EventTriggerType.Drag, OnDrag);
        Common.Utils.RemoveListener(videoMenuView.crosshairEventTrigger, EventTriggerType.EndDrag, OnEndDrag);
    }

    private void LoadUserVideos()
    {

    }

    private void LoadUserProfilePicture()
    {
        StartCoroutine(LoadUserProfilePictureCoroutine());
    }

    /// <summary>
    /// The profile picture is cached as USER_DATA_PATH/&lt;user ID&gt;/&lt;UserName&gt;Profile with
    /// the png extension. It is downloaded only when that file is missing; on a request error the
    /// coroutine stops and the sprite is left unchanged.
    /// </summary>
    private IEnumerator LoadUserProfilePictureCoroutine()
    {
        User                _user               = appManager.userController.currentUser;     
        string              userPorfilePath     = AppConstants.USER_DATA_PATH + _user.ID.ToString() + "/";
        string              profileFileName     = _user.UserName + "Profile";
            
        if(!Common.Utils.IsFileExisting(userPorfilePath + profileFileName + AppConstants.IMG_EXTENTION_PNG))
        {
            UnityWebRequest www = UnityWebRequest.Get(appManager.userController.currentUser.UserProfilePicture);
            yield return www.SendWebRequest();

            if(string.IsNullOrEmpty(www.error))
            {
                Common.Utils.WriteTexture(userPorfilePath, profileFileName, www.downloadHandler.data);
            }
            else
            {
                yield break;
            }
        }

        Texture2D  _texture   = Common.Utils.ReadTexture(userPorfilePath, profileFileName);

        float width         = _texture.width;
        float height        = _texture.height;
        // The pivot is the sprite's bottom-left corner.
        Sprite playerSprite = Sprite.Create(_texture, new Rect(0, 0, width, height), new Vector2(0, 0));

        videoMenuView.imgUser.sprite = playerSprite;

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Shows the owner of the current clip. The current user's own cached picture is reused when
    /// the clip is theirs; otherwise the picture is cached under
    /// USER_DATA_PATH/Visitor/&lt;UserID&gt;/, named after the photo URL without its extension, so
    /// a URL ending in abc.jpg is stored as abc plus the png extension.
    /// </summary>
    private IEnumerator LoadVisitorProfilePictureCoroutine(UserVideo userVideo)
    {
        User    _user       = appManager.userController.currentUser;
        bool    isUser      = _user.ID.ToString() == userVideo.UserID;
        string  _name       = isUser ? _user.UserName : userVideo.UserName;
        string  _photoUrl   = isUser ? _user.UserProfilePicture : userVideo.UserProfilePicture;

        string  userPorfilePath     = AppConstants.USER_DATA_PATH + _user.ID.ToString() + "/";
        string  profileFileName     = _name + "Profile";
        string  profileFilePath     = userPorfilePath + profileFileName + AppConstants.IMG_EXTENTION_PNG;

        string  visitorPath         = "Visitor/" + userVideo.UserID.ToString() + "/";
        string  visitorProfilePath  = isUser ? userPorfilePath : AppConstants.USER_DATA_PATH + visitorPath;
        string  visitorFileName     = isUser ? profileFileName : System.IO.Path.GetFileNameWithoutExtension(_photoUrl);

        // The check uses the own-profile path for the current user and the visitor path for anyone
        // else, matching where the download below is written.
        if(!Common.Utils.IsFileExisting(isUser ? profileFilePath : visitorProfilePath + visitorFileName + AppConstants.IMG_EXTENTION_PNG))
        {
            using UnityWebRequest www = UnityWebRequest.Get(_photoUrl);
            yield return www.SendWebRequest();

            if(string.IsNullOrEmpty(www.error))
            {
                Common.Utils.WriteTexture(visitorProfilePath, visitorFileName, www.downloadHandler.data);
            }
            else
            {
                yield break;
            }
        }

        yield return new WaitForEndOfFrame();

        Texture2D  _texture       = Common.Utils.ReadTexture(visitorProfilePath, visitorFileName);
        float width             = _texture.width;
        float height            = _texture.height;
        Sprite playerSprite     = Sprite.Create(_texture, new Rect(0, 0, width, height), new Vector2(0, 0));

        videoMenuView.visitorImageUser.sprite   = playerSprite;
        videoMenuView.visitorName.text          = _name;
    }
    
    /// <summary>
    /// The visitor ID comes from the clip at currentVideoIndex and is set before the state changes.
    /// </summary>
    private void OnClickVisitorProfile()
    {
        UserVideo userVid           = appManager.userController.GetUserEventVideo(currentVideoIndex);
        appManager.userController.SetVisitorID(userVid.UserID);
        ShowNextState(UIAppState.PROFILE_UI);
        appManager.SetProfileType(ProfileType.VISITOR);
    }

    /// <summary>
    /// Flags the user for a video reset, clears the last-watched video, the stored ID list and the
    /// voted IDs, and moves to the info-loading screen.
    /// </summary>
    private void OnClickResetVotes()
    {
        appManager.SetResetVideos(true);
        ShowNextState(UIAppState.LOAD_INFO_UI);
        appManager.userController.currentUser.IsResetVideo      = true;
        appManager.userController.currentUser.LastVideoID       = null;
        appManager.userController.currentUser.LastVideoDate     = null;
        appManager.userController.currentUser.VideoIDList       = null;
        appManager.userController.ClearVotedIDs();    
    }
    #endregion

    #region THUMB DOWN BUTTON ACTIONS
    private void OnClickeRecord()
    {
        ShowNextState(UIAppState.RECORD_UI);
    }
    #endregion

    #region THUMB UP BUTTON ACTIONS
    private void OnClickTopTen()
    {
        ShowNextState(UIAppState.TOP_UI);
    }
    
    private void OnClickProfile()
    {
        appManager.SetProfileType(ProfileType.OWN);
        ShowNextState(UIAppState.PROFILE_UI);
    }
    #endregion
   
    #region SCREEN CONTROL
    /// <summary>
    /// The callback runs whether or not a clip exists at the index. Prepare only starts
    /// preparation, so the callback can run before the clip is ready.
    /// </summary>
    public void PreloadCurrentVideo(UnityAction callback = null)
    {
        if(currentVideoIndex >= eventsVideoList.Count)
        {
            if(callback != null)
            {
                callback();
                callback = null;
            }

            return;
        }

        eventsVideoList[currentVideoIndex].Prepare();
            
        if(callback != null)
        {
            callback();
            callback = null;
        }

    }
    
    public void LoadEventVideos()
    {
        StartCoroutine(LoadEventVideoCoroutine());
    }

    /// <summary>
    /// Old players are returned to the pool and the list and index are reset before the list is
    /// rebuilt from userEventVideos.
    /// </summary>
    private IEnumerator LoadEventVideoCoroutine()
    {
        isFinishedLoadingVideo = false;
        appManager.poolManager.ResetObjectList(AppConstants.VIDEO_PLAYER_PREFAB);
        eventsVideoList.Clear();
        // A rebuilt list is played from its start.
        ResetVideoIndex();

        int count               = 0;

        foreach (var item in appManager.userController.userEventVideos)
        {
            GameObject  obj     = appManager.poolManager.GetObject(AppConstants.VIDEO_PLAYER_PREFAB);
            VideoPlayer vp      = obj.GetComponent<VideoPlayer>();
            // Each player is parented under the video panel with zero position and unit scale.
            obj.transform.SetParent(videoMenuView.videoPlayerPanel);
            obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            vp.url              = item.Value.URL;
            
            //first prepare and wait
            if(count == 0)
            {
                // Only the first clip is prepared here. Later clips are prepared one ahead by
                // PrepareNextVideo.
                vp.Prepare();

                // A clip that is not prepared within 10 s is not waited for here, so the load
                // ends; PlayVideo waits for it again.
                float prepareStart = Time.time;
                // Time.time is scaled game time, so the 10 s limit stretches if the time scale is
                // lowered.
                while(!vp.isPrepared && Time.time - prepareStart < 10f)
                {
                    yield return null;
                }
            }

            eventsVideoList.Add(vp);
            count++;
        }

        isFinishedLoadingVideo      = true;
    }

    /// <summary>
    /// With clips, this hides the no-more-videos panel, starts preparing the second clip and plays
    /// the one at currentVideoIndex; without clips, it shows the empty state. The star panel and
    /// the reset panel are always shown opposite to each other.
    /// </summary>
    private void InitializeVideo()
    {
        bool    hasVideo                = eventsVideoList.Count > 0;

        if(hasVideo)
        {
            videoMenuView.ShowNoMoreVideos(false);
            PrepareNextVideo();
            StartCoroutine(PlayVideo());
        }
        else
        {
            videoMenuView.ShowNoMoreVideos(true);
        }
        
        videoMenuView.ShowRateStarPanel(hasVideo);
        videoMenuView.ShowResetPanel(!hasVideo);        
    }

    /// <summary>
    /// Starts loading the owner's picture in parallel, records this clip as the last one watched
    /// and saves the user, mirrors the image when the URL carries a version, then waits for
    /// preparation, plays the clip and fits its aspect.
    /// </summary>
    private IEnumerator PlayVideo()
    {
        UserVideo visitor                       = appManager.userController.GetUserEventVideo(currentVideoIndex);
        
        StartCoroutine(LoadVisitorProfilePictureCoroutine(visitor));

        currentVideoPlaying                     = eventsVideoList[currentVideoIndex];

        User    _user                           = appManager.userController.currentUser;
        _user.LastVideoID                       = visitor.VideoID;
        // Stored as local time with a 24-hour clock, e.g. 2024-01-31 18:05:09.
        _user.LastVideoDate                     = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        UserDataController.SaveUser();

        bool    hasVersion                      = Common.Utils.HasVideoURLVersion(currentVideoPlaying.url);
        // A 180-degree turn about Y mirrors the image horizontally.
        videoMenuView.videoRawImage.rectTransform.localEulerAngles = new Vector3(0, hasVersion ? 180 : 0, 0);


        // PlayNextVideo and Clean unsubscribe this handler, so each clip has at most one
        // OnVideoEnd registration.
        currentVideoPlaying.loopPointReached    += OnVideoEnd;

        if(currentVideoPlaying == null)
        {
            yield break;
        }

        // This wait has no time limit, unlike the 10 s wait during loading.
        if (!currentVideoPlaying.isPrepared)
        {
            currentVideoPlaying.Prepare();
        }

        // Wait until video is prepared
        while (!currentVideoPlaying.isPrepared)
            yield return null;

        //display image on rawImage						
        videoMenuView.videoRawImage.color       = Color.white;

        // Play Video
        currentVideoPlaying.Play();

        // The texture is assigned after Play.
        videoMenuView.videoRawImage.texture     = currentVideoPlaying.texture;

        Debug.LogError("id"+visitor.VideoID);

        float _width						    = 0;
        float _height						    = 0;

        // For a clip asset, the ratio is always short side over long side: 1920x1080 gives 0.5625,
        // and so does 720x1280.
        if(currentVideoPlaying.source           == VideoSource.VideoClip)
        {
            _width                              = currentVideoPlaying.clip.width;
            _height                             = currentVideoPlaying.clip.height;

            float ratio 						= _width/_height;

            if(_width > _height)
            {
                ratio                           = _height/_width;
            }
                    
            videoMenuView.videoAspectRatioFitter.aspectRatio = ratio;
        }
        else
        {
            // Each side is the larger of the texture and the screen. A 1280x720 stream on a
            // 1080x1920 screen gives 1280x1920, is landscape, and so gets a ratio of 1920/1280 =
            // 1.5 and FitInParent. A 720x1280 stream gives 1080x1920, a ratio of 0.5625 and
            // EnvelopeParent.
            Texture texture                     = currentVideoPlaying.texture;
            float   screenWidth					= Screen.width;
            float   screenHeight				= Screen.height;
            _width						        = texture.width > screenWidth   ? texture.width : screenWidth;
            _height						        = texture.height > screenHeight ? texture.height : screenHeight;

            bool    isLandscape                 = (texture.width > texture.height);
            bool    isSquare                    = (texture.width == texture.height);

            float   ratio 						= _width/_height;

            if(isLandscape)
            {
                ratio                           = _height/_width;
            }
            else
            {
                if(isSquare)
                {
                    ratio                       = _width/_height;
                }
            }
            
            // The player does no scaling of its own; the AspectRatioFitter alone sizes the image.
            currentVideoPlaying.aspectRatio     = VideoAspectRatio.NoScaling;
            videoMenuView.videoAspectRatioFitter.aspectMode = isLandscape || isSquare ? AspectRatioFitter.AspectMode.FitInParent : AspectRatioFitter.AspectMode.EnvelopeParent;
            videoMenuView.videoAspectRatioFitter.aspectRatio = ratio;
        }
    }

    /// <summary>
    /// The index moves forward before the old clip is stopped and unsubscribed, and per-clip rating
    /// state is cleared before anything new starts.
    /// </summary>
    private void PlayNextVideo()
    {
        currentVideoIndex++;
        currentVideoPlaying.loopPointReached -= OnVideoEnd;
        currentVideoPlaying.Stop();
        ResetVideoProperties();

        // set next video
        if(currentVideoIndex >= eventsVideoList.Count )
        {         
            //display no more videos panel
            videoMenuView.ShowNoMoreVideos(true);
            videoMenuView.ShowResetPanel(true);
            videoMenuView.ShowRateStarPanel(false);

            appManager.userController.currentUser.LastVideoID       = null;
            appManager.userController.currentUser.LastVideoDate     = null;
            appManager.userController.currentUser.VideoIDList       = null;
            appManager.userController.ClearVotedIDs();
            // After the last clip the list is empty, so the next InitializeVideo shows the empty
            // state until LoadEventVideos runs again.
            eventsVideoList.Clear();

            return;
        }

        PrepareNextVideo();
        StartCoroutine(PlayVideo());
    }

    /// <summary>
    /// Keeps exactly one clip prepared ahead; for the last clip there is nothing to prepare.
    /// </summary>
    private void PrepareNextVideo()
    {
        int videoIndex                      = currentVideoIndex + 1;

        if(videoIndex >= eventsVideoList.Count)
        {
            return;
        }

        eventsVideoList[videoIndex].Prepare();
    }

    /// <summary>
    /// Reaching the end without a shot counts as a perfect score of 100 with all five stars. If the
    /// drag path already scored the clip, it calls this after its animation and only the advance is
    /// left.
    /// </summary>
    private void OnVideoEnd(VideoPlayer vp)
    {
        if(!hasShootUser)
        {
            // The clip is scored now, so a drag while its stars show takes no shot.
            hasShootUser                        = true;
            StartCoroutine(PostScoreToServerCoroutine(true));

            ShowStarRatingAnimation(() => 
            {
                PlayNextVideo();
            }, true);
        }
        else
        {
            PlayNextVideo();
        }
    }
    #endregion

    #region CROSSHAIR ACTIONS
    /// <summary>
    /// Marks each star fully passed, then the star containing videoTime as partial, and stops.
    /// activeIndex is the last star that is full or at least 10% reached. With a 10 s length at 5.5
    /// s, stars 0 and 1 are full, star 2 is at 0.75 and is drawn full, and activeIndex is 2.
    /// </summary>
    private void SetRateStarFill(float videoTime, float videoLength, out int activeIndex)
    {
        activeIndex                             = -1;

        float starRatio 		                = videoLength / 5;

        for (int i = 0; i < videoMenuView.imgRateStars.Length; i++) 
        {
            if(videoTime > (i + 1) * starRatio)
            {
                //complete star
                videoMenuView.SetRateStarFill(i, 1);
                // Zeroing here means a following partial star in a threshold gap draws empty
                // rather than inheriting a value.
                fillAmount                      = 0;
                activeIndex                     = i;
                continue;
            }

            //partial star
            float starTime 		                = (videoTime - i * starRatio) / starRatio;

            if(starTime <= 1)
            {  
                if (starTime >= 0.1f && starTime <= 0.5f)
                {
                    fillAmount                  = 0.5f;
                }
                else if (starTime > 0.6f)
                {
                    fillAmount                  = 1f;
                }

                videoMenuView.SetRateStarFill(i, fillAmount);

                if(starTime >= 0.1f)
                {
                    activeIndex                 = i;
                }

                break;
            }
        }
    }

    private void ShowStarRatingAnimation(UnityAction callback = null, bool isPerfect = false)
    {
       StartCoroutine(StarAnimationCoroutine(callback, isPerfect));
    }

    /// <summary>
    /// After a 1 s delay, each of the five stars fades in 0.6 s apart. Stars up to
    /// activeParticleIndex also get a sound and a particle, so the callback runs about 4 s after
    /// start. The view must hold at least five star images.
    /// </summary>
    private IEnumerator StarAnimationCoroutine(UnityAction callback = null, bool isPerfect = false)
    {
        AudioManager.Instance.play_sfx("Audio/SFX/rate", Vector3.zero, 0.0f);        
        
        // With 10 s used for both length and time, the last star reaches exactly 1.0, so all five
        // stars fill and activeParticleIndex is 4.
        float videoLength                      = isPerfect ? 10f : (float) currentVideoPlaying.length;
        float videoTime                        = isPerfect ? 10f : (float) currentVideoPlaying.time;
        int activeParticleIndex                = -1;

        SetRateStarFill(videoTime, videoLength, out activeParticleIndex);

        videoMenuView.ResetStarAlpha();

        //show ui stars with animation
        float starTimeout                      = 0.6f;

        AudioManager.Instance.play_sfx("Audio/SFX/rate", Vector3.zero, 0.0f);
        videoMenuView.canvasGroupStars.DOFade(1f, 0.4f);

        yield return new WaitForSeconds(1.0f);
        videoMenuView.imgRateStars[0].DOFade(1f, starTimeout);
        if(activeParticleIndex >= 0)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0.0f);
            videoMenuView.ShowParticle(0);
        }

        yield return new WaitForSeconds(starTimeout);
        videoMenuView.imgRateStars[1].DOFade(1f, starTimeout);
        if(activeParticleIndex >= 1)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0.0f);
            videoMenuView.ShowParticle(1);
        }

        yield return new WaitForSeconds(starTimeout);
        videoMenuView.imgRateStars[2].DOFade(1f, starTimeout);
        if(activeParticleIndex >= 2)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0.0f);
            videoMenuView.ShowParticle(2);
        }

        yield return new WaitForSeconds(starTimeout);
        videoMenuView.imgRateStars[3].DOFade(1f, starTimeout);
        if(activeParticleIndex >= 3)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0.0f);
            videoMenuView.ShowParticle(3);
        }

        yield return new WaitForSeconds(starTimeout);
        videoMenuView.imgRateStars[4].DOFade(1f, starTimeout);
        if(activeParticleIndex >= 4)
        {
            AudioManager.Instance.play_sfx("Audio/SFX/star", Vector3.zero, 0.0f);
            videoMenuView.ShowParticle(4);
        }

        yield return new WaitForSeconds(starTimeout);

        // The callback runs before the fade-out starts and may already start the next clip.
        if(callback != null)
        {
            callback();
        }

        videoMenuView.canvasGroupStars.DOFade(0, 0.2f);
    }

    /// <summary>
    /// Per-clip reset; clearing hasShootUser lets the next clip be shot.
    /// </summary>
    private void ResetVideoProperties()
    {
        starIndex                               = 0;
        rateTime                                = 0;
        fillAmount                              = 0;
        videoMenuView.SetTimer(0);
        videoMenuView.ResetCrosshair();
        videoMenuView.ResetStars();
        videoMenuView.MoveCrossHair(false);
        videoMenuView.ResetStarAlpha();
        hasShootUser                            = false;
    }

    private void OnClickBack()
    {
        ShowNextState(UIAppState.SEARCH_UI);
    }
    #endregion

    #region CROSS HAIR CONTROL
    private void OnBeginDrag(PointerEventData evendata)
    {        
        startAim                                = true;
        videoMenuView.MoveCrossHair(true);
    }

    private void OnDrag(PointerEventData evendata)
    {
        if(startAim)
        {
            // The pointer is mapped through the UI camera at a fixed depth of 100.
            Vector3 position                    = appManager.uiCamera.ScreenToWorldPoint(evendata.position);
            position.z                          = 100;
            videoMenuView.rectCrosshair.position= position;
        }
    }

    /// <summary>
    /// The shot pauses the clip, so its loop point cannot fire during the effects. The score is
    /// taken from the paused time, and OnVideoEnd then sees hasShootUser set and only advances.
    /// </summary>
    private void OnEndDrag(PointerEventData evendata)
    {
        // A clip already shot takes no second shot.
        if(startAim && !hasShootUser) 
        {
            // An unprepared clip cannot be scored; startAim stays set, so a later drag end can
            // still shoot.
            if(!currentVideoPlaying.isPrepared)
            {
                return;
            }

            hasShootUser                        = true;

            startAim 				            = false;            
            videoMenuView.MoveCrossHair(false, false, 0f);

            currentVideoPlaying.Pause();

            StartCoroutine(PostScoreToServerCoroutine());

            videoMenuView.ShowVFX(() => 
            {
                ShowStarRatingAnimation(() =>
                {
                    OnVideoEnd(currentVideoPlaying);
                }, false);

            }, starValue);
        }
    }
    #endregion  

    #region CLEAN PAGE
    /// <summary>
    /// Stores the current vote IDs on the user, then stops and detaches the playing clip and clears
    /// view and counter state.
    /// </summary>
    private void Clean()
    {
        appManager.userController.currentUser.VideoIDList       = appManager.userController.GetVoteIDs();

        if(currentVideoPlaying != null)
        {
            currentVideoPlaying.loopPointReached    -= OnVideoEnd;
            currentVideoPlaying.Stop();
            currentVideoPlaying                     = null;
        }

        videoMenuView.SetTimer(0);
        videoMenuView.ResetCrosshair();
        videoMenuView.ResetStars();
        videoMenuView.ResetStarAlpha();
        videoMenuView.videoRawImage.texture     = null;

        count                                   = 0;
        numVideos                               = 0;
        playList                                = null;
        starIndex                               = 0;
        rateTime                                = 0.0f;
        fillAmount                              = 0.0f;
    }
    #endregion

    #region WEB REQUEST
    /// <summary>
    /// Everything up to the first yield runs as soon as the coroutine starts, so the clip, time and
    /// index read here are those at the moment of the shot. The vote is recorded and saved locally
    /// before the request, so it is kept even if the post fails.
    /// </summary>
    private IEnumerator PostScoreToServerCoroutine(bool isPerfect = false)
    {
        float   videoLength                     = (float) currentVideoPlaying.length;
        // For example, 7.5 s of a 30 s clip gives 25; the invariant culture always writes a dot as
        // the decimal separator.
        float   scoreValue						= (float) currentVideoPlaying.time / videoLength * 100;

        string  score	                        = isPerfect ? "100" : scoreValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

        UserVideo visitor                       = appManager.userController.GetUserEventVideo(currentVideoIndex);
        string  id                              = visitor.VideoID;

        appManager.userController.AddToVotedIDs(id);
        appManager.userController.currentUser.VideoIDList       = appManager.userController.GetVoteIDs();
        UserDataController.SaveUser();

        yield return null;

        WWWForm form                            = new WWWForm(); 
        form.AddField("videoIdPost", id);
        form.AddField("scorePost", score);
        form.AddField("userIdPost", appManager.userController.currentUser.ID);

        using UnityWebRequest www               = UnityWebRequest.Post(AppConstants.APP_INSERT_SCORE_URL, form);
        // Sends the form without an Expect: 100-continue header.
        www.useHttpContinue                     = false;
        yield return www.SendWebRequest();

        // A failed post is only logged and is not retried.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
        }
        
        if (!www.isDone)
        {
            yield return null;
        }
    }
    #endregion
}

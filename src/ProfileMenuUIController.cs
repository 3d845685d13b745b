/*
 * Drives the profile screen for either the signed-in user or a visited user. On entry it decides
 * whose profile to show, stores that ID as the follow ID, resets the subviews and wires the button
 * listeners; on exit it removes them and returns the pooled video items. Data arrives through
 * coroutines that post form fields to server URLs, pull labelled values out of the replies with
 * UserDataController.Parse, and push them into ProfileMenuView. For the own profile the video list
 * loads first and its callback then loads the following, follower and post counts. For a visited
 * profile a profile request fills userVisitor before the same counts load.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The view is taken from baseView in OnStart, so OnEnter and OnExit rely on OnStart having run
/// first.
/// </summary>
public class ProfileMenuUIController : UIBaseController
{
    private ProfileMenuView profileView;
    private UnityWebRequest uwr;

    /// <summary>
    /// ID whose profile is shown: the signed-in user's ID for the own profile, otherwise the
    /// visitor ID. Initialize passes it to SetFollowID, and the count and video requests send that
    /// follow ID.
    /// </summary>
    string currentUserID = string.Empty;
    /// <summary>
    /// Set in Initialize from appManager.profileType. It chooses which buttons appear, which video
    /// URL is used, whether the loader shows, and whether the follow lists receive a user name.
    /// </summary>
    bool isOwnProfile = true;

    /// <summary>
    /// Visited user's profile, filled by LoadVisitorProfileCoroutine. It stays null until that
    /// reply arrives, which is why the follow-list clicks read it with ?.
    /// </summary>
    private User userVisitor;
    private User currentUser;

    /// <summary>
    /// When true, the next video button click goes to LOAD_INFO_UI instead of playing, and the flag
    /// is cleared there. It is set from outside through SetHasVideoDeleted.
    /// </summary>
    private bool isVideoDeleted;
    #region public
    public void SetHasVideoDeleted (bool isDeleted)
    {
        isVideoDeleted = isDeleted;
    }
    #endregion

    #region Overrides 
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The cast yields null if the base view is another type, so every later use of profileView
        // depends on the scene assigning a ProfileMenuView.
        profileView = baseView as ProfileMenuView;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // Initialize runs before AddListener, so the buttons are already shown or hidden for the
        // right profile type before clicks are wired.
        Initialize();

        AddListener();

    }

    public override void OnExit()
    {
        base.OnExit();
        // Removes the same delegates that OnEnter added. Each entry adds them once more, so
        // without this step a click would run its handler several times.
        RemoveListener();
        profileView.Clean();
        profileView.followView.ResetView();
        profileView.editProfileView.ResetView();
        // Pooled video items made by LoadUserVideoCoroutine are handed back, so the next entry
        // starts with an empty grid.
        appManager.poolManager.ResetObjectList(AppConstants.PROFILE_VIDEO_PREFAB);
    }

    /// <summary>
    /// Works out whose profile is shown and starts the loads. The loads are coroutines, so this
    /// returns before any data is on screen.
    /// </summary>
    public override void Initialize()
    {
        currentUser = appManager.userController.currentUser;

        // If the visitor ID equals the signed-in user's ID, the profile is forced to OWN. For
        // example, user 42 with visitorID "42" gets the logout and edit buttons.
        if (currentUser.ID.ToString().Equals(appManager.userController.visitorID))
        {
            appManager.SetProfileType(ProfileType.OWN);
        }

        isOwnProfile = appManager.profileType == ProfileType.OWN;
        // For user 42 on the own profile this yields "42"; on a visited profile it is the visitor
        // ID string as stored.
        currentUserID = $"{ ((isOwnProfile) ? currentUser.ID.ToString() : appManager.userController.visitorID)}";
        // The follow ID set here is what the following, follower, post and video requests send, so
        // it must be set before those coroutines start.
        appManager.userController.SetFollowID(currentUserID);

        profileView.Init();
        profileView.followView.ResetView();
        profileView.editProfileView.ResetView();
        if (isOwnProfile)
        {
            if (currentUser != null)
            {
                profileView.SetName(currentUser.UserName);
                LoadUserProfilePicture();
                // The counts load only after the video list finishes, so they wait on the video
                // request and on the frame-per-item grid building.
                StartCoroutine(LoadUserVideoCoroutine(() =>
                {
                    LoadUserFollowing();
                    LoadUserFollower();
                    LoadUserPost();
                }));
            }
            // Own profile: logout and edit are shown, while the back-to-own button, the follow
            // button and the following badge are hidden.
            profileView.btnLogout.gameObject.SetActive(true);
            profileView.btnUser.gameObject.SetActive(false);

            profileView.btnEditProfile.gameObject.SetActive(true);
            profileView.btnFollow.gameObject.SetActive(false);
            profileView.goFollowing.SetActive(false);
        }
        else
        {
            LoadVisitorProfile();
        }
        // The banner loads for both profile types from one fixed URL.
        LoadUserBanner();
    }

    #endregion

    #region public
    public void GoToNextState(UIAppState state)
    {
        // Lets other code move to another UI state through this controller.
        ShowNextState(state);
    }
    #endregion

    #region private - listener
    /// <summary>
    /// Every listener added here has a matching removal in RemoveListener. A button added here
    /// without a removal there would stack handlers across visits.
    /// </summary>
    void AddListener ()
    {
        profileView.btnEditProfile.onClick.AddListener(OnClickEditProfile);
        profileView.btnFollowers.onClick.AddListener(OnClickFollowers);
        profileView.btnFollowing.onClick.AddListener(OnClickFollowing);
        profileView.btnPost.onClick.AddListener(OnClickPost);
        profileView.btnMenu.onClick.AddListener(OnClickMenu);
        profileView.btnRecord.onClick.AddListener(OnClickRecord);
        profileView.btnSearch.onClick.AddListener(OnClickSearch);
        profileView.btnVideo.onClick.AddListener(OnClickVideo);
        profileView.btnFollow.onClick.AddListener(OnClickFollow);
        profileView.btnUser.onClick.AddListener(OnClickUser);
        profileView.btnLogout.onClick.AddListener(OnClickLogOut);
        profileView.followView.btnBack.onClick.AddListener(OnClickFollowBack);
        profileView.editProfileView.btnBack.onClick.AddListener(OnClickEditProfileBack);
        // The save button's handler is added and removed by the edit view itself.
        profileView.editProfileView.AddSaveButtonListener();
        profileView.editProfileView.btnChangeBG.onClick.AddListener(OnClickBackground);
        profileView.editProfileView.btnChangeProfile.onClick.AddListener(OnClickProfile);
    }

    void RemoveListener()
    {
        profileView.btnEditProfile.onClick.RemoveListener(OnClickEditProfile);
        profileView.btnFollowers.onClick.RemoveListener(OnClickFollowers);
        profileView.btnFollowing.onClick.RemoveListener(OnClickFollowing);
        profileView.btnPost.onClick.RemoveListener(OnClickPost);
        profileView.btnMenu.onClick.RemoveListener(OnClickMenu);
        profileView.btnRecord.onClick.RemoveListener(OnClickRecord);
        profileView.btnSearch.onClick.RemoveListener(OnClickSearch);
        profileView.btnVideo.onClick.RemoveListener(OnClickVideo);
        profileView.btnFollow.onClick.RemoveListener(OnClickFollow);
        profileView.btnUser.onClick.RemoveListener(OnClickUser);
        profileView.btnLogout.onClick.RemoveListener(OnClickLogOut);
        profileView.followView.btnBack.onClick.RemoveListener(OnClickFollowBack);
        profileView.editProfileView.btnBack.onClick.RemoveListener(OnClickEditProfileBack);

        profileView.editProfileView.RemoveSaveButtonListener();
        profileView.editProfileView.btnChangeBG.onClick.RemoveListener(OnClickBackground);
        profileView.editProfileView.btnChangeProfile.onClick.RemoveListener(OnClickProfile);
    }

    #endregion

    #region private - methods
    void OnClickLogOut()
    {
        // Logout happens only in the first callback given to the popup; the second callback is
        // passed as null.
        PopupController.ShowCommonPopup(TextConstants.POPUP_LOGOUT, TextConstants.POPUP_LOGOUT_DESC,
            () =>
            {
                // Overwrites the stored user ID with -1 before going to the login screen.
                PlayerPrefs.SetInt("USERID", -1);
                ShowNextState(UIAppState.LOGIN_UI);
            }, null);
    }

    void OnClickUser()
    {
        // Sets the profile type before re-entering PROFILE_UI, so the next Initialize shows the
        // own profile.
        appManager.SetProfileType(ProfileType.OWN);
        ShowNextState(UIAppState.PROFILE_UI);
    }
    void OnClickFollow()
    {
        // The follow button turns into the following badge only after the server reply, inside
        // AddToFollowUserCoroutine.
        StartCoroutine(AddToFollowUserCoroutine());
    }
    void OnClickBackground()
    {
        // Records which picture, background or profile, is being changed before the photo screen
        // opens.
        appManager.SetProfileImageType(ProfileImageType.BACKGROUND);
        ShowNextState(UIAppState.PHOTO_UI);
    }

    void OnClickProfile()
    {
        appManager.SetProfileImageType(ProfileImageType.PROFILE);
        ShowNextState(UIAppState.PHOTO_UI);
    }

    void OnClickFollowBack()
    {
        profileView.followView.ShowFollow(false);
    }

    void OnClickEditProfileBack()
    {
        profileView.editProfileView.ShowEditProfile(false);
    }

    void OnClickEditProfile()
    {
        profileView.editProfileView.ShowEditProfile(true);
    }

    void OnClickPost()
    {

    }

    void OnClickFollowers()
    {
        profileView.followView.ShowFollow(true);
        // The own profile passes an empty name. A visited profile passes the visitor's name, or
        // null if the profile reply has not arrived yet.
        profileView.followView.Select(FollowView.FollowType.FOLLOWER, isOwnProfile?string.Empty : userVisitor?.UserName);
    }

    void OnClickFollowing()
    {
        profileView.followView.ShowFollow(true);
        profileView.followView.Select(FollowView.FollowType.FOLLOWING, isOwnProfile ? string.Empty : userVisitor?.UserName);
    }

    void OnClickVideo()
    {
        // The deleted-video flag takes priority: the user goes to the load info screen once and
        // the flag resets, so the next click plays normally.
        if (isVideoDeleted)
        {
            ShowNextState(UIAppState.LOAD_INFO_UI);
            isVideoDeleted = false;
            return;
        }

        // The state switch happens inside the preload callback, after the current video has been
        // prepared.
        appManager.videoMenuUIController.PreloadCurrentVideo(() =>
        {
            ShowNextState(UIAppState.VIDEO_UI,2);
        });
    }

    void OnClickSearch()
    {
        ShowNextState(UIAppState.SEARCH_UI);
    }

    void OnClickRecord()
    {
        ShowNextState(UIAppState.RECORD_UI);
    }

    void OnClickMenu()
    {
        ShowNextState(UIAppState.TOP_UI);
    }

    /// <summary>
    /// Visited profile: the logout and edit buttons hide and the back-to-own button shows. The
    /// follow button or the following badge is set later by CheckFollowStatusCoroutine. The video
    /// list, the follow status and the profile reply run as three separate coroutines, and only the
    /// profile reply's callback loads the name and counts.
    /// </summary>
    void LoadVisitorProfile()
    {
        profileView.btnLogout.gameObject.SetActive(false);
        profileView.btnUser.gameObject.SetActive(true);
        profileView.btnEditProfile.gameObject.SetActive(false);
        LoadUserVideo();
        StartCoroutine(CheckFollowStatusCoroutine());
        StartCoroutine(LoadVisitorProfileCoroutine(() =>
        {
            profileView.SetName(userVisitor.UserName);
            LoadUserFollowing();
            LoadUserFollower();
            LoadUserPost();
        }));

    }

    /// <summary>
    /// Profile and background pictures load in parallel, and each one reads from its disk cache
    /// when the file is present.
    /// </summary>
    void LoadUserProfilePicture()
    {
        StartCoroutine(LoadUserProfile());
        StartCoroutine(LoadUserBackground());
    }
    void LoadUserFollower()
    {
        StartCoroutine(LoadUserFollowerCoroutine());
    }
    void LoadUserFollowing()
    {
        StartCoroutine(LoadUserFollowingCoroutine());
    }
    void LoadUserPost()
    {
        StartCoroutine(LoadUserPostCoroutine());
    }
    void LoadUserBanner()
    {
        StartCoroutine(LoadUserBannerCoroutine());
    }

    void LoadUserVideo()
    {
        StartCoroutine(LoadUserVideoCoroutine());
    }



    #region Coroutines
    IEnumerator LoadUserProfilePictureCoroutine()
    {
        if (currentUser != null)
        {
            // The cache folder is USER_DATA_PATH plus the user ID and a slash, and the file name
            // is the user name plus "Profile". For user 7 named ana that is USER_DATA_PATH +
            // "7/anaProfile" with the PNG extension.
            string userPorfilePath = AppConstants.USER_DATA_PATH + currentUser.ID.ToString() + "/";
            string profileFileName = currentUser.UserName + "Profile";

            if (!Common.Utils.IsFileExisting(userPorfilePath + profileFileName + AppConstants.IMG_EXTENTION_PNG))
            {
                WWW wwwProfileWebRequest = new WWW(currentUser.UserProfilePicture);
                yield return wwwProfileWebRequest;

                Common.Utils.WriteTexture(userPorfilePath, profileFileName, wwwProfileWebRequest.bytes);
            }

            yield return new WaitForEndOfFrame();
            Texture2D tex = Common.Utils.ReadTexture(userPorfilePath, profileFileName);
            float width = tex.width;
            float height = tex.height;
            // The sprite covers the whole texture with its pivot at the bottom-left corner, and
            // the view also receives the raw width and height.
            Sprite mysprite = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0, 0));
            profileView.SetImageProfile(mysprite, width, height);
            profileView.editProfileView.SetProfileImage(mysprite, width, height);
        }
        if (currentUser != null)
        {
            string userBackgroundPath = AppConstants.USER_DATA_PATH + currentUser.ID.ToString() + "/";
            string bgFileName = currentUser.UserName + "Background";

            if (!Common.Utils.IsFileExisting(userBackgroundPath + bgFileName + AppConstants.IMG_EXTENTION_PNG))
            {
                WWW wwwBackgroundWebRequest = new WWW(currentUser.UserBackgroungPicture);
                yield return wwwBackgroundWebRequest;

                Common.Utils.WriteTexture(userBackgroundPath, bgFileName, wwwBackgroundWebRequest.bytes);
            }

            yield return new WaitForEndOfFrame();
            Texture2D tex = Common.Utils.ReadTexture(userBackgroundPath, bgFileName);
            float width = tex.width;
            float height = tex.height;
            Sprite mysprite = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0, 0));
            profileView.SetImageBackground(mysprite, width, height);
            profileView.editProfileView.SetBackgroundImage(mysprite, width, height);
        }
    }


    /// <summary>
    /// Loads the profile picture from the cache, downloading and writing it first when the PNG file
    /// is missing. A failed download ends the coroutine with no picture set, so the view keeps
    /// whatever it showed before.
    /// </summary>
    IEnumerator LoadUserProfile()
    {
        if (currentUser != null)
        {
            string userPorfilePath = AppConstants.USER_DATA_PATH + currentUser.ID.ToString() + "/";
            string profileFileName = currentUser.UserName + "Profile";

            if (!Common.Utils.IsFileExisting(userPorfilePath + profileFileName + AppConstants.IMG_EXTENTION_PNG))
            {
                UnityWebRequest www = UnityWebRequest.Get(currentUser.UserProfilePicture);
                yield return www.SendWebRequest();

                if (string.IsNullOrEmpty(www.error))
                {
                    Common.Utils.WriteTexture(userPorfilePath, profileFileName, www.downloadHandler.data);
                }
                else
                {
                    yield break;
                }

            }
            // Reached both after a fresh write and when the file was already cached, so on this
            // path the picture is always read back from disk.
            yield return new WaitForEndOfFrame();
            Texture2D tex = Common.Utils.ReadTexture(userPorfilePath, profileFileName);
            float width = tex.width;
            float height = tex.height;
            Sprite mysprite = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0, 0));
            profileView.SetImageProfile(mysprite, width, height);
            profileView.editProfileView.SetProfileImage(mysprite, width, height);


        }
    }

    /// <summary>
    /// Same flow as LoadUserProfile for the background, using "Background" after the user name and
    /// the user's background picture URL.
    /// </summary>
    IEnumerator LoadUserBackground()
    {
        if (currentUser != null)
        {
            string userBackgroundPath = AppConstants.USER_DATA_PATH + currentUser.ID.ToString() + "/";
            string bgFileName = currentUser.UserName + "Background";

            if (!Common.Utils.IsFileExisting(userBackgroundPath + bgFileName + AppConstants.IMG_EXTENTION_PNG))
            {
                UnityWebRequest www = UnityWebRequest.Get(currentUser.UserBackgroungPicture);
                yield return www.SendWebRequest();

                if (string.IsNullOrEmpty(www.error))
                {
                    Common.Utils.WriteTexture(userBackgroundPath, bgFileName, www.downloadHandler.data);
                }
                else
                {
                    yield break;
                }

            }

            yield return new WaitForEndOfFrame();
            Texture2D tex = Common.Utils.ReadTexture(userBackgroundPath, bgFileName);
            float width = tex.width;
            float height = tex.height;
            Sprite mysprite = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0, 0));
            profileView.SetImageBackground(mysprite, width, height);
            profileView.editProfileView.SetBackgroundImage(mysprite, width, height);
        }
    }

    /// <summary>
    /// Requests the following count by sending type 2 with the follow ID. The count is read from
    /// "NumFollow:" in the first ';'-separated part of the reply.
    /// </summary>
    IEnumerator LoadUserFollowingCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", appManager.userController.followID);
        form.AddField("type", 2);
        WWW followingData = new WWW(AppConstants.APP_INFO_GETUSER_FOLLOW_URL, form);
        yield return followingData;

        if (!string.IsNullOrEmpty(followingData.error))
        {
            yield break;
        }

        string following = UserDataController.Parse(followingData.text.Split(';')[0], "NumFollow:");

        // The text "n Registros" counts as no data and shows 0. Any other value goes to int.Parse,
        // so it must be numeric text such as "5".
        bool hasData = following != "n Registros";
        profileView.SetFollowing(hasData ? int.Parse(following) : 0);
    }

    /// <summary>
    /// Follower count: same request as the following count but with type 1.
    /// </summary>
    IEnumerator LoadUserFollowerCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", appManager.userController.followID);
        form.AddField("type", 1);
        WWW followersData = new WWW(AppConstants.APP_INFO_GETUSER_FOLLOW_URL, form);
        yield return followersData;

        if (!string.IsNullOrEmpty(followersData.error))
        {
            yield break;
        }

        string followers = UserDataController.Parse(followersData.text.Split(';')[0], "NumFollow:");

        bool hasData = followers != "n Registros";
        profileView.SetFollowers(hasData ? int.Parse(followers) : 0);
    }

    /// <summary>
    /// Reads the post count from "Posts:" in the whole profile reply, not in a ';'-separated part.
    /// </summary>
    IEnumerator LoadUserPostCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", appManager.userController.followID);
        WWW profileData = new WWW(AppConstants.APP_INFO_PROFILE_URL, form);
        yield return profileData;

        // A failed request leaves the count as it is; a reply without a numeric count shows 0.
        if (!string.IsNullOrEmpty(profileData.error))
        {
            yield break;
        }

        string posts = UserDataController.Parse(profileData.text, "Posts:");

        // Because of TryParse, a reply such as "abc" shows 0 instead of failing, while "12" shows
        // 12.
        profileView.SetPost(int.TryParse(posts, out int postCount) ? postCount : 0);
    }

    /// <summary>
    /// The banner comes from one fixed URL and is shown only when its texture downloads without
    /// error.
    /// </summary>
    IEnumerator LoadUserBannerCoroutine()
    {
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(AppConstants.APP_SAMPLEUSER_BANNER_URL);
        yield return www.SendWebRequest();

        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = DownloadHandlerTexture.GetContent(www);
            profileView.ShowBanner();
            profileView.imgUserBanner.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
        }
    }
    /// <summary>
    /// Rebuilds the video grid. Pooled items are returned and the preview controller's dictionary
    /// is cleared first, so items from an earlier visit are not kept. The loader is shown only for
    /// the own profile but is hidden at the end in both cases, and then the callback runs.
    /// </summary>
    IEnumerator LoadUserVideoCoroutine(UnityAction callback = null )
    {
        if (isOwnProfile)
        {
            appManager.loaderUIController.ShowLoader(true);
        }
        appManager.poolManager.ResetObjectList(AppConstants.PROFILE_VIDEO_PREFAB);
        appManager.videoPreviewMenuUIController.ClearVideoDictionary();

        WWWForm form = new WWWForm();

        form.AddField("userIdPost", appManager.userController.followID);

        // Own and visited profiles use different video URLs but send the same follow ID.
        string url = isOwnProfile ? AppConstants.APP_INFO_VIDEO_URL : AppConstants.APP_INFO_VIDEO_VISITOR_URL;
        UnityWebRequest videoData = UnityWebRequest.Post(url, form);
        #region this is for HTT
        videoData.useHttpContinue = false;
        videoData.SetRequestHeader("Range", "bytes=0-100");
        #endregion
        yield return videoData.SendWebRequest();

        // An exact "no videos" reply means an empty list; any other text is parsed as records.
        if (videoData.downloadHandler.text == "no videos")
        {
            Debug.Log("No Existen Registros");
        }
        else
        {
            string loadVideoResponse = videoData.downloadHandler.text;

            string[] videosUser = loadVideoResponse.Split(';');

            // The piece after the last ';' is skipped. For "a;b;" the split gives three parts, and
            // two videos are built.
            for (int i = 0; i < (videosUser.Length - 1); i++)
            {
                string url_request = UserDataController.Parse(videosUser[i], "Url:");

                string state = UserDataController.Parse(videosUser[i], "State:");

                string picture = UserDataController.Parse(videosUser[i], "Picture:");

                string id = UserDataController.Parse(videosUser[i], "ID:");

                string votes = UserDataController.Parse(videosUser[i], "Votes:");

                UserVideo userVideo = new UserVideo();

                userVideo.UserID = appManager.userController.followID;
                userVideo.VideoID = id;
                userVideo.URL = url_request;
                userVideo.Thumbnail = picture;
                userVideo.Votes = votes;
                userVideo.State = state;

                // Each video is registered with the preview controller before its grid item is
                // made.
                appManager.videoPreviewMenuUIController.LoadProfileVideos(userVideo);

                // A reused pool item is re-parented under the video content and its position and
                // scale are reset, because it can still carry values from its last use.
                GameObject objVideoPrefab = appManager.poolManager.GetObject(AppConstants.PROFILE_VIDEO_PREFAB);
                objVideoPrefab.transform.SetParent(profileView.rectVideoContent);
                objVideoPrefab.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                objVideoPrefab.transform.localScale = Vector3.one;
                VideoPorfileView viewPrefab = objVideoPrefab.GetComponent<VideoPorfileView>();
                bool hasVersion = Common.Utils.HasVideoURLVersion(url_request);

                // If HasVideoURLVersion accepts the URL, the thumbnail is turned 180 degrees about
                // Y, which mirrors it horizontally; otherwise the angle stays 0.
                viewPrefab.imgVideo.rectTransform.localEulerAngles = new Vector3(0, hasVersion ? 180: 0, 0);
                // Old listeners are removed before the new one is added, so a reused item opens
                // the preview only once per click.
                viewPrefab.RemoveAllListener();
                viewPrefab.Setup(userVideo);
                viewPrefab.AddListener(()=>
                {
                    ShowNextState(UIAppState.VIDEO_PREVIEW_UI);
                });

                // Waiting for one frame end per item spreads the grid building across frames.
                yield return new WaitForEndOfFrame();
            }
        }
       
       appManager.loaderUIController.ShowLoader(false);
        if (callback != null)
        {
            callback();
        }

    }


    /// <summary>
    /// Loads the visited user's profile. The name, background, bio and picture URL come from
    /// labelled fields in one reply, and a User built from them is stored both in the user
    /// controller and in userVisitor. Both pictures are then downloaded directly, without the disk
    /// cache. The callback runs before the loader hides.
    /// </summary>
    IEnumerator LoadVisitorProfileCoroutine(UnityAction callback = null)
    {
        appManager.loaderUIController.ShowLoader(true);

        WWWForm form = new WWWForm();

        string id = appManager.userController.visitorID;
        form.AddField("userIdPost", id);

        UnityWebRequest profileData = UnityWebRequest.Post(AppConstants.APP_INFO_PROFILE_URL, form);
        #region this is for HTT
        profileData.useHttpContinue = false;
        #endregion
        yield return  profileData.SendWebRequest();

        string profileResponse = profileData.downloadHandler.text;

        string userName = UserDataController.Parse(profileResponse, "UserName:");
        string bgPic = UserDataController.Parse(profileResponse, "BackgroundPic:");
        string bio = UserDataController.Parse(profileResponse, "Bio:");
        string profilepic = UserDataController.Parse(profileResponse, "ProfilePic:");




        // int.Parse needs the visitor ID to be numeric text, such as "42".
        User userVisitor = new User(int.Parse(id));
        userVisitor.UserName = userName;
        userVisitor.UserBackgroungPicture = bgPic;
        userVisitor.UserProfilePicture = profilepic;
        userVisitor.UserBiography = bio;

        appManager.userController.SetUserVisitor(userVisitor);
        this.userVisitor = userVisitor;


        UnityWebRequest wwwProfile = UnityWebRequestTexture.GetTexture(profilepic);
        yield return wwwProfile.SendWebRequest();
        float width = 0; float height = 0;
        // A picture that cannot be downloaded is left out; the name and counts still load.
        if (string.IsNullOrEmpty(wwwProfile.error))
        {
            Texture2D texProfile = DownloadHandlerTexture.GetContent(wwwProfile);

            width = texProfile.width;
            height = texProfile.height;

            Sprite imgSprite = Sprite.Create(texProfile, new Rect(0, 0, width, height), new Vector2(0, 0));
            profileView.SetImageProfile(imgSprite, width, height);
        }

        UnityWebRequest wwwBG = UnityWebRequestTexture.GetTexture(bgPic);
        yield return wwwBG.SendWebRequest();

        if (string.IsNullOrEmpty(wwwBG.error))
        {
            Texture2D texBg = DownloadHandlerTexture.GetContent(wwwBG);

            width = texBg.width;
            height = texBg.height;

            Sprite imgSpriteBG = Sprite.Create(texBg, new Rect(0, 0, width, height), new Vector2(0, 0));
            profileView.SetImageBackground(imgSpriteBG, width, height);
        }

        if (callback != null)
        {
            callback();
        }
        appManager.loaderUIController.ShowLoader(false);
    }
    /// <summary>
    /// Asks whether the signed-in user and the visited user have a follow record. The exact reply
    /// "No existen Registros" shows the follow button; any other reply shows the following badge.
    /// </summary>
    IEnumerator CheckFollowStatusCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", currentUser.ID);
        form.AddField("userIdVisitorPost", appManager.userController.visitorID);

        WWW profileData = new WWW(AppConstants.APP_GET_FOLLOWONE_URL, form);
        yield return profileData;
        bool hasData = !profileData.text.Equals("No existen Registros");
        profileView.btnFollow.gameObject.SetActive(!hasData);
        profileView.goFollowing.SetActive(hasData);
    }
    /// <summary>
    /// Sends the same two IDs with type "2" to add the follow.
    /// </summary>
    IEnumerator AddToFollowUserCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", currentUser.ID);
        form.AddField("userIdVisitorPost", appManager.userController.visitorID);
        form.AddField("type", "2");
        WWW followData = new WWW(AppConstants.APP_ADD_FOLLOW_URL, form);

        yield return followData;
        string text = followData.text;

        // A failed request or a follow the server did not add leaves the follow button.
        if (!string.IsNullOrEmpty(followData.error) || text.Equals("No existen Registros"))
        {
            yield break;
        }

        profileView.btnFollow.gameObject.SetActive(false);
        profileView.goFollowing.SetActive(true);
    }

    #endregion
    #endregion
}

/// <summary>
/// Plain holder for a visited user's ID, name, picture URLs and biography, all stored as strings by
/// the constructor.
/// </summary>
class Visitor
{
    public string id;
    public string name;
    public string profilePicture;
    public string profileBackground;
    public string biography;

    public Visitor(string id, string name, string profilePic, string profileBG, string bio)
    {
        this.id = id;
        this.name = name;
        this.profilePicture = profilePic;
        this.profileBackground = profileBG;
        this.biography = bio;
    }

}

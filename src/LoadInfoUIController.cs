/*
 * Drives the screen shown after sign-in. It either shows a tutorial or loads the user's profile
 * and a list of event videos from the server, then switches to the video screen. OnEnter reads the
 * current user and chooses between the tutorial and loading; the skip button clears the tutorial
 * flag, saves the user and starts loading. LoadInfo runs the profile request and then the video
 * request, using the shared success flag to wait for each one. It then hides the loader, waits for
 * any transition to end and moves to VIDEO_UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LoadInfoUIController : UIBaseController
{
    private LoadInfoUIView loadInfoUIView;
    private User currentUser;
    /// <summary>
    /// LoadUserInfoNew and LoadEventVideoInfo set this when they finish. LoadInfo clears it before
    /// each step and polls it, so a restarted video request can still end the wait.
    /// </summary>
    bool success;

    /// <summary>
    /// User IDs whose videos are never added to the event list; each entry's parsed UserId is
    /// checked against this list.
    /// </summary>
    private List<int> excludeID = new List<int>() { 277, 273, 268, 271, 272, 266, 197, 255, 253, 249, 248, 247, 245, 243, 242, 239, 236, 67, 50, 53, 156, 241, 280 };
    #region BASECONTROLLER_METHODS

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // baseView must be a LoadInfoUIView, or the as cast leaves this field null and every later
        // view call fails.
        loadInfoUIView = baseView as LoadInfoUIView;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Initialize runs before AddListener, so when no tutorial is needed loading has already
        // begun by the time the skip button is wired.
        Initialize();
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        loadInfoUIView.Clean();
        RemoveListener();
    }

    #endregion BASECONTROLLER_METHODS

    #region PUBLIC_METHODS

    public override void Initialize()
    {
        currentUser = appManager.userController.currentUser;
        ShowTutorial();
    }

    #endregion PUBLIC_METHODS

    #region PRIVATE_METHODS

    private void AddListener()
    {
        loadInfoUIView.buttonSkip.onClick.AddListener(OnClickSkip);
    }

    private void RemoveListener()
    {
        loadInfoUIView.buttonSkip.onClick.RemoveListener(OnClickSkip);
    }

    private void OnClickSkip()
    {
        if (currentUser.ShowTutorial)
        {
            currentUser.ShowTutorial = false;
        }
        // The user is saved even when the flag was already false, and loading starts right after.
        UserDataController.SaveUser();
        LoadUserInfo();
    }

    private void ShowTutorial()
    {
        // With the flag off, the view still receives ShowTutorial(false) and loading starts at
        // once; with it on, loading waits for the skip button.
        bool show = appManager.userController.currentUser.ShowTutorial;
        loadInfoUIView.ShowTutorial(show);
        if (!show)
        {
            LoadUserInfo();
        }
    }

    private void LoadUserInfo()
    {
        StartCoroutine(LoadInfo());
    }

    /// <summary>
    /// Posts the stored User_ID to the profile URL through the WWW API and copies each parsed field
    /// into PlayerPrefs. Picture and bio keys are written only when the server does not send the
    /// marker "vacio", so earlier values stay. The loader is hidden and the screen moves to
    /// VIDEO_UI whether or not the request failed.
    /// </summary>
    IEnumerator LoadUserInfoCoroutine()
    {
        appManager.loaderUIController.ShowLoader(true, "Loading...");

        WWWForm form = new WWWForm();
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));

        WWW profileData = new WWW(AppConstants.APP_INFO_PROFILE_URL, form);
        yield return profileData;

        while (!profileData.isDone)
        {
            yield return null;
        }

        // A failed request leaves the stored profile as it is.
        if (string.IsNullOrEmpty(profileData.error))
        {
            PlayerPrefs.SetString("User_Name", UserDataController.Parse(profileData.text, "UserName:"));
            PlayerPrefs.SetString("User_Age", UserDataController.Parse(profileData.text, "Age:"));

            if (UserDataController.Parse(profileData.text, "ProfilePic:") != "vacio")
            {
                PlayerPrefs.SetString("User_Profile_Picture", UserDataController.Parse(profileData.text, "ProfilePic:"));
            }
            if (UserDataController.Parse(profileData.text, "BackgroundPic:") != "vacio")
            {
                PlayerPrefs.SetString("User_Background_Picture", UserDataController.Parse(profileData.text, "BackgroundPic:"));
            }
            if (UserDataController.Parse(profileData.text, "Bio:") != "vacio")
            {
                PlayerPrefs.SetString("User_Biography", UserDataController.Parse(profileData.text, "Bio:"));
            }

            PlayerPrefs.SetString("User_Followers", UserDataController.Parse(profileData.text, "Followers:"));
            PlayerPrefs.SetString("User_Following", UserDataController.Parse(profileData.text, "Following:"));
            PlayerPrefs.SetString("User_Posts", UserDataController.Parse(profileData.text, "Posts:"));
        }

        appManager.loaderUIController.ShowLoader(false);
        yield return new WaitUntil(() => !appManager.transitionUIController.isInTransition);
        ShowNextState(UIAppState.VIDEO_UI, 2);
    }

    /// <summary>
    /// Each step is awaited twice: by yield return on the started coroutine, then by polling
    /// success. The poll matters when LoadEventVideoInfo exits early to restart itself, because
    /// success then stays false until the restarted request sets it.
    /// </summary>
    IEnumerator LoadInfo() {

        appManager.loaderUIController.ShowLoader(true, "Loading...");
        success = false;
        yield return StartCoroutine(LoadUserInfoNew());

        while (!success)
        {
            yield return null;
        }

        success = false;
        yield return StartCoroutine(LoadEventVideoInfo(false));

        while (!success)
        {
            yield return null;
        }

        appManager.loaderUIController.ShowLoader(false);
        // The screen change waits until no transition is in progress.
        yield return new WaitUntil(() => !appManager.transitionUIController.isInTransition);
        ShowNextState(UIAppState.VIDEO_UI, 2);
    }

    /// <summary>
    /// Posts currentUser.ID to the profile URL and fills the in-memory user from the "Key:" fields
    /// of the reply, turning the "vacio" marker into an empty string for the pictures and the bio.
    /// The vote parsing, tutorial flag and save run whether or not the request failed, and success
    /// is set in both cases.
    /// </summary>
    IEnumerator LoadUserInfoNew()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", currentUser.ID);

        using UnityWebRequest wwwProfile = UnityWebRequest.Post(AppConstants.APP_INFO_PROFILE_URL, form);
        yield return wwwProfile.SendWebRequest();

        while (!wwwProfile.isDone)
        {
            yield return null;
        }
        var result = wwwProfile.downloadHandler.text;

        // A failed request leaves the stored profile as it is.
        if (string.IsNullOrEmpty(wwwProfile.error))
        {
            var profilePic = Data.Parse(result, "ProfilePic:");
            var backgroundPic = Data.Parse(result, "BackgroundPic:");
            var bio = Data.Parse(result, "Bio:");

            currentUser.UserName = Data.Parse(result, "UserName:");
            currentUser.UserAge = Data.Parse(result, "Age:");
            currentUser.UserProfilePicture = profilePic.Equals("vacio") ? "" : profilePic;
            currentUser.UserBackgroungPicture = backgroundPic.Equals("vacio") ? "" : backgroundPic;
            currentUser.UserBiography = bio.Equals("vacio") ? "" : bio;
            currentUser.UserFollowers = Data.Parse(result, "Followers:");
            currentUser.UserFollowing = Data.Parse(result, "Following:");
            currentUser.UserPost = Data.Parse(result, "Posts:");
        }

        //Parsing the votes
        Data.ParseVideoIDs(appManager.userController.votedIDs, currentUser.VideoIDList);

        if (currentUser.ShowTutorial)
        {
            currentUser.ShowTutorial = false;
        }

        UserDataController.SaveUser();

        success = true;
    }

    /// <summary>
    /// Posts the user ID and a reset flag to the video list URL and rebuilds the user's event video
    /// list from the reply. resetPost is "yes" when the user has IsResetVideo set or this is the
    /// retry. lastVideoIdPost is sent only when the user has no reset pending, and datePost only on
    /// the retry. Example: with IsResetVideo false, LastVideoID "42" and a first call, the form
    /// carries resetPost "no" and lastVideoIdPost "42".
    /// </summary>
    IEnumerator LoadEventVideoInfo(bool resetAgain = false)
    {
        string reset = currentUser.IsResetVideo || resetAgain ? "yes" : "no";

        // The old list is cleared before the request, so an empty reply leaves no event videos.
        appManager.userController.ClearUserEventVideos();
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", currentUser.ID);
        form.AddField("resetPost", reset);
        if (!currentUser.IsResetVideo && !string.IsNullOrEmpty(currentUser.LastVideoID))
        {
            form.AddField("lastVideoIdPost", currentUser.LastVideoID);
        }
        if (resetAgain && !string.IsNullOrEmpty(currentUser.LastVideoDate))
        {
            form.AddField("datePost", currentUser.LastVideoDate);
        }

        if (currentUser.IsResetVideo)
        {
            appManager.videoMenuUIController.ResetVideoIndex();
        }

        using UnityWebRequest www = UnityWebRequest.Post(AppConstants.APP_INFO_GETUSER_VIDEO_URL, form);
        www.useHttpContinue = false;
        www.SetRequestHeader("Range", "bytes=0-100");
        yield return www.SendWebRequest();
        var result = www.downloadHandler.text;

        // An empty reply still loads the video screen and sets success, so LoadInfo moves on.
        if (string.IsNullOrEmpty(result))
        {
            appManager.videoMenuUIController.LoadEventVideos();
            success = true;
            yield break;
        }

        // Entries are separated by ';' and each holds "Key:" fields.
        var data = result.Split(';');
        int dataLen = data.Length;
        // index counts accepted videos and gives each one its position in the user's list, so
        // skipped entries leave no gaps.
        int index = 0;
        for (int i = 0; i < dataLen; i++)
        {
            // Empty entries, entries with a missing, non-numeric or zero NumVideos or a missing or
            // non-numeric UserId, excluded users and videos already voted on are skipped.
            if (!string.IsNullOrEmpty(data[i]) && data[i].Contains("NumVideos:") && int.TryParse(UserDataController.Parse(data[i], "NumVideos:"), out int numVideos) && numVideos != 0)
            {
                int userId;
                // votedIDs was filled by LoadUserInfoNew, which LoadInfo runs before this request.
                if (int.TryParse(Data.Parse(data[i], "UserId:"), out userId) && !excludeID.Contains(userId))
                {
                    string videoID = Data.Parse(data[i], "Id:");
                    if (!appManager.userController.votedIDs.Contains(videoID))
                    {
                        UserVideo userVideo = new UserVideo()
                        {
                            UserID = Data.Parse(data[i], "UserId:"),
                            VideoID = Data.Parse(data[i], "Id:"),
                            URL = Data.Parse(data[i], "URL:"),
                            UserProfilePicture = Data.Parse(data[i], "Picture:"),
                            Thumbnail = Data.Parse(data[i], "Picture:"),
                            Votes = Data.Parse(data[i], "Votes:"),
                            UserName = Data.Parse(data[i], "UserName:")
                        };
                        appManager.userController.AddToUserEventVideo(index, userVideo);
                        index++;
                    }
                }
            }

        }

        // Exactly one accepted video on the first call starts a single retry with resetAgain true;
        // the retry cannot retry again. success stays false here and is set only by the retry.
        if (index == 1 && !resetAgain)
        {
            CallVideoListAgain();
            yield break;
        }

        // LoadEventVideos runs a frame after the list is built, and a user-level reset is cleared
        // and saved only when a call gets this far.
        yield return new WaitForEndOfFrame();
        appManager.videoMenuUIController.LoadEventVideos();
        if (currentUser.IsResetVideo)
        {
            currentUser.IsResetVideo = false;
            UserDataController.SaveUser();
        }

        // success is set only after the video menu reports that it has finished loading.
        yield return new WaitUntil(() => appManager.videoMenuUIController.IsFinishLoadingVideo);
        success = true;
    }

    void CallVideoListAgain()
    {
        // The retry runs as its own coroutine, so the caller's yield return completes at once and
        // LoadInfo depends on the success poll.
        StartCoroutine(LoadEventVideoInfo(true));
    }

    #endregion PRIVATE_METHODS

}

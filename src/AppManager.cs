using UnityEngine;

/// <summary>
/// Holds the scene's controllers together with the signed-in user and the screen state.
/// </summary>
public class AppManager : MonoSingleton<AppManager>
{
    #region Variables

    public LoaderUIController loaderUIController;
    public TransitionUIController transitionUIController;
    public VideoMenuUIController videoMenuUIController;
    public SingleVideoMenuUIController singleVideoMenuUIController;
    public VideoPreviewMenuUIController videoPreviewMenuUIController;
    public ProfileMenuUIController profileMenuUIController;
    public PoolManager poolManager;
    public AudioManager audioManager;
    public Camera uiCamera;

    // UIManager shows the splash screen at start.
    public UIAppState currentState = UIAppState.SPLASH_UI;
    public UIAppState previousState;

    public UserController userController { get; private set; }
    public ProfileType profileType { get; private set; }
    public ProfileImageType profileImageType { get; private set; }

    #endregion

    #region Unity LifeCycle
    private void Awake()
    {
        userController = new UserController();
    }
    #endregion

    #region Functions
    public void SetProfileType(ProfileType type)
    {
        profileType = type;
    }

    public void SetProfileImageType(ProfileImageType type)
    {
        profileImageType = type;
    }

    /// <summary>
    /// Marks the current user for a video reset on the next load and saves the user.
    /// </summary>
    public void SetResetVideos(bool reset)
    {
        userController.currentUser.IsResetVideo = reset;
        UserDataController.SaveUser();
    }
    #endregion
}

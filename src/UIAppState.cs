/// <summary>
/// The app's screens, one value per screen that ShowNextState switches between.
/// </summary>
public enum UIAppState
{
    SPLASH_UI,
    LOGIN_UI,
    SIGNUP_UI,
    LOAD_INFO_UI,
    VIDEO_UI,
    TOP_UI,
    PROFILE_UI,
    RECORD_UI,
    PHOTO_UI,
    SEARCH_UI,
    VIDEO_PREVIEW_UI,
    SINGLE_VIDEO_UI
}

/*
 * Holds the app's shared string constants. These are the server endpoints, each joined at compile
 * time from one private host and a path, the local storage paths under
 * Application.persistentDataPath, and the names MainScene registers its pooled prefabs under.
 * Because every endpoint is built from the host constant, changing the host moves all of them at
 * once. The sample banner address is built one step further, from the resources folder.
 */
using UnityEngine;

public static class AppConstants
{
    #region Server
    /// <summary>
    /// Private, so it reaches callers only through the URL constants below. Being const, every
    /// concatenation with it is fixed at compile time.
    /// </summary>
    private const string APP_HOST = "https://app.video-contest.example";

    public const string APP_LOGIN_URL = APP_HOST + "/admin/login";
    public const string APP_CHECK_USER_URL = APP_HOST + "/admin/checkuser";
    public const string APP_CHECK_EMAIL_URL = APP_HOST + "/admin/checkemail";
    public const string APP_CREATE_USER_URL = APP_HOST + "/admin/createuser";

    public const string APP_INFO_PROFILE_URL = APP_HOST + "/admin/infoprofile";
    public const string APP_INFO_USER_URL = APP_HOST + "/admin/infouser";
    public const string APP_INFO_EDIT_PROFILE_URL = APP_HOST + "/admin/editprofile";

    public const string APP_INFO_GETUSER_FOLLOW_URL = APP_HOST + "/admin/getfollow";
    public const string APP_GET_FOLLOWONE_URL = APP_HOST + "/admin/getfollowone";
    public const string APP_ADD_FOLLOW_URL = APP_HOST + "/admin/addfollow";
    public const string APP_USER_SEARCH_URL = APP_HOST + "/admin/usersearch";

    public const string APP_INFO_GETUSER_VIDEO_URL = APP_HOST + "/admin/infouservideo";
    public const string APP_INFO_VIDEO_URL = APP_HOST + "/admin/infovideos";
    public const string APP_INFO_VIDEO_VISITOR_URL = APP_HOST + "/admin/infovideosvisitor";
    public const string APP_INFO_SHOOT_URL = APP_HOST + "/admin/infoshoot";
    public const string APP_TOPTEN_URL = APP_HOST + "/admin/topten";
    public const string APP_INSERT_SCORE_URL = APP_HOST + "/admin/insertscore";
    public const string APP_UPLOAD_VIDEO_URL = APP_HOST + "/admin/upload_video";
    public const string APP_DELETE_VIDEOS_URL = APP_HOST + "/admin/deletevideo";

    public const string APP_ADD_COMMENTS_URL = APP_HOST + "/admin/addcomment";
    public const string APP_GET_COMMENTS_URL = APP_HOST + "/admin/getcomments";

    public const string APP_UPLOAD_PROFILE_IMAGE_URL = APP_HOST + "/admin/uploadpicture";
    public const string APP_UPLOAD_BACKGROUND_IMAGE_URL = APP_HOST + "/admin/uploadpictureback";

    /// <summary>
    /// Ends with a slash so a resource path can be appended directly, as the banner constant does.
    /// </summary>
    public const string APP_SERVER_RESOURCES_URL = APP_HOST + "/web/resources/";
    public const string APP_SAMPLEUSER_BANNER_URL = APP_SERVER_RESOURCES_URL + "events/image1.png";
    #endregion

    #region Local Data
    // Read each time, so they follow Application.persistentDataPath. NativeGallery saves under
    // DATA_PATH + "/NGallery/".
    public static string DATA_PATH => Application.persistentDataPath;
    /// <summary>
    /// Ends with a slash so a file name can be appended directly.
    /// </summary>
    public static string USER_DATA_PATH => Application.persistentDataPath + "/UserData/";

    /// <summary>
    /// The extension includes its leading dot.
    /// </summary>
    public const string IMG_EXTENTION_PNG = ".png";

    // Appended to a recorded clip's file name; clips carrying it are shown mirrored.
    public const string VIDEO_VERSION = "_v2";
    #endregion

    #region Pool Names
    /// <summary>
    /// Each value becomes the ObjectData name MainScene gives the matching pooled prefab. Because
    /// MainScene uses these constants, changing a value here renames that pool entry with it.
    /// </summary>
    public const string TOP_PREFAB = "TopPrefab";
    public const string FOLLOW_ITEM_PREFAB = "FollowItemPrefab";
    public const string SEARCH_ITEM_PREFAB = "SearchItemPrefab";
    public const string PROFILE_VIDEO_PREFAB = "ProfileVideoPrefab";
    public const string COMMENT_ITEM_PREFAB = "CommentItemPrefab";
    public const string VIDEO_PLAYER_PREFAB = "VideoPlayerPrefab";
    public const string SINGEL_VIDEO_PLAYER_PREFAB = "SingleVideoPlayerPrefab";
    public const string PROFILE_VIDEO_PLAYER_PREFAB = "ProfileVideoPlayerPrefab";
    #endregion
}

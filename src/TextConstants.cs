/// <summary>
/// Keeps the app's fixed English texts as constants in three groups: form errors, notices for empty
/// follower and following lists and for a user lookup that finds no one, and popup titles with
/// their descriptions. As const fields, the values are built into each place that uses them when
/// that code is compiled. Popup titles are written in capitals, while errors, notices and
/// descriptions are sentences. Only NOTIF_FOLLOWER and NOTIF_FOLLOW carry a {0} slot, which must be
/// filled before display.
/// </summary>
public static class TextConstants
{
    #region Errors
    public const string ERROR_INCORRECT_PASSWORD = "Incorrect username or password";
    public const string ERROR_USERNAME = "This username is already taken";
    public const string ERROR_EMAIL_FORMAT = "Please enter a valid e-mail address";
    public const string ERROR_EMAIL_LINK = "This e-mail is already linked to an account";
    public const string ERROR_CONFIRM_PASSWORD = "The passwords do not match";
    public const string ERROR_BIRTH_DATE = "Please enter your date of birth";
    #endregion

    #region Notifications
    // {0} is the user's name, or "you" / "You" for the signed-in user.
    public const string NOTIF_FOLLOWER = "No one follows {0} yet";
    public const string NOTIF_FOLLOW = "{0}: following no one yet";
    public const string NOTIF_USER_NOTFOUND = "No user found";
    #endregion

    #region Popups
    public const string POPUP_SUCCESS = "SUCCESS";
    public const string POPUP_ERROR = "ERROR";
    public const string POPUP_SUCCESS_CREATE_ACCOUNT_DESC = "Your account has been created. You can log in now.";
    public const string POPUP_LOGOUT = "LOG OUT";
    public const string POPUP_LOGOUT_DESC = "Do you want to log out?";
    public const string POPUP_UPLOAD_PHOTO = "UPLOAD PHOTO";
    public const string POPUP_UPLOAD_PHOTO_DESC = "Do you want to upload this photo?";
    public const string POPUP_DELETE_VIDEO = "DELETE VIDEO";
    public const string POPUP_DELETE_CONFORMATION_DESC = "Do you want to delete this video?";
    public const string POPUP_DELETE_SUCCESS_DESC = "The video has been deleted.";
    public const string POPUP_DELETE_ERROR_DESC = "The video could not be deleted.";
    #endregion
}

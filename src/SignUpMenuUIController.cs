/*
 * Validates a sign-up form and creates an account through form posts, then returns to the login
 * screen. CreateAccountCoroutine runs the checks in order, stopping at the first failure and
 * hiding the loader each time. The order is a server check that the user name is free, then a
 * local email format check and a server check that the email is free, then password match and
 * birth date presence. The two server checks report through the shared success field, which the
 * caller resets to false before each one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
public class SignUpMenuUIController : UIBaseController
{
    #region Properties
    private SignUpMenuUIView signUpMenuUIView;
    /// <summary>
    /// Written by the check coroutines and read by CreateAccountCoroutine right after each one
    /// finishes. It is false unless a check passes.
    /// </summary>
    private bool success;
    #endregion

    #region UIController

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        signUpMenuUIView = (SignUpMenuUIView)baseView;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        Initialize();
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        RemoveListener();
        signUpMenuUIView.Clean();
    }

    public override void Initialize()
    {
        signUpMenuUIView.Init();
    }
    #endregion

    #region Methods

    #region Add/Remove Listeners

    private void AddListener()
    {
        signUpMenuUIView.btnCreateAccount.onClick.AddListener(OnClickCreateAccount);
        signUpMenuUIView.btnBack.onClick.AddListener(OnClickBack);
    }

    private void RemoveListener()
    {
        signUpMenuUIView.btnCreateAccount.onClick.RemoveListener(OnClickCreateAccount);
        signUpMenuUIView.btnBack.onClick.RemoveListener(OnClickBack);
    }
    #endregion

    #region Private Callbacks

    private void OnClickCreateAccount()
    {
        CreateAccount();
    }

    private void OnClickBack()
    {
        ShowNextState(UIAppState.LOGIN_UI);
    }

    private void CreateAccount()
    {
        StartCoroutine(CreateAccountCoroutine());
    }
    #endregion
    #endregion

    private IEnumerator CreateAccountCoroutine()
    {
        appManager.loaderUIController.ShowLoader(true);

        //Sign Up
        string userName = signUpMenuUIView.inputUserName.text;
        string email = signUpMenuUIView.inputEmail.text;
        string password = signUpMenuUIView.inputPassword.text;
        string confirmPassword = signUpMenuUIView.inputConfirmPassword.text;

        string year = signUpMenuUIView.inputYear.text;
        string month = signUpMenuUIView.inputMonth.text;
        string day = signUpMenuUIView.inputDay.text;

        success = false;
        // Yielding the nested coroutine waits for its request to finish before success is read.
        yield return StartCoroutine(CheckUserNameCouroutine(userName));
        if(!success)
        {
            appManager.loaderUIController.ShowLoader(false);
            yield break;
        }

        success = false;
        yield return StartCoroutine(CheckEmailCouroutine(email));
        if (!success)
        {
            appManager.loaderUIController.ShowLoader(false);
            yield break;
        }

        if (!password.Equals(confirmPassword))
        {
            signUpMenuUIView.ShowError(true, TextConstants.ERROR_CONFIRM_PASSWORD);
            appManager.loaderUIController.ShowLoader(false);
            yield break;
        }

        // Only presence is checked, not whether the numbers form a valid date.
        if(string.IsNullOrEmpty(year) || string.IsNullOrEmpty(month) || string.IsNullOrEmpty(day))
        {
            signUpMenuUIView.ShowError(true, TextConstants.ERROR_BIRTH_DATE);
            appManager.loaderUIController.ShowLoader(false);
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("usernamePost", userName);
        form.AddField("passwordPost", password);
        form.AddField("emailPost", email);
        // The fields are joined as typed, so 1990, 5 and 3 are sent as 1990-5-3 with no padding.
        form.AddField("birthdayPost", year+"-"+month+"-"+day);
        WWW www = new WWW(AppConstants.APP_CREATE_USER_URL, form);

        yield return www;

        // The reply must be the new user's numeric ID; any other text, or none when the request
        // fails, shows an error instead of the success popup.
        if (!int.TryParse(www.text, out int id))
        {
            signUpMenuUIView.ShowError(true, TextConstants.POPUP_ERROR);
            appManager.loaderUIController.ShowLoader(false);
            yield break;
        }
        // The new ID is stored in PlayerPrefs under USERID.
        PlayerPrefs.SetInt("USERID", id);
        appManager.loaderUIController.ShowLoader(false);

        // The popup is shown one frame after the loader is hidden.
        yield return new WaitForEndOfFrame();

        PopupController.ShowConfirmPopup(TextConstants.POPUP_SUCCESS, TextConstants.POPUP_SUCCESS_CREATE_ACCOUNT_DESC, 
            delegate
            {
                OnClickBack();
            }
        );
    }

    private IEnumerator CheckUserNameCouroutine(string userName)
    {
        WWWForm form = new WWWForm();
        form.AddField("usernamePost", userName);

        WWW www = new WWW(AppConstants.APP_CHECK_USER_URL, form);

        yield return www;

        // The server answers 1 when the name is taken. Any other reply, including an empty reply,
        // counts as free.
        success = !www.text.Equals("1");

        if (!success)
        {
            signUpMenuUIView.ShowError(true, TextConstants.ERROR_USERNAME);
            yield break;
        }
    }

    private IEnumerator CheckEmailCouroutine(string email)
    {
        // A bad format fails before any request, and success stays at the false value the caller
        // set.
        if (!Common.Utils.EmailIsValid(email))
        {
            signUpMenuUIView.ShowError(true, TextConstants.ERROR_EMAIL_FORMAT);
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("emailPost", email);

        WWW www = new WWW(AppConstants.APP_CHECK_EMAIL_URL, form);

        yield return www;

        // The reply is read the same way as in the user name check: 1 means the email is already
        // used.
        success = !www.text.Equals("1");

        if (!success)
        {
            signUpMenuUIView.ShowError(true, TextConstants.ERROR_EMAIL_LINK);
            yield break;
        }
    }
}

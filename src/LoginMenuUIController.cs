/*
 * Handles the login screen. OnEnter initializes the view and wires its four buttons, and OnExit
 * unwires them and clears the view. A login click first checks that both fields are filled. A
 * coroutine then posts them to the login URL and reads the response body as the numeric user id.
 * On success the id goes to PlayerPrefs, a User is built and made current, and the app moves to
 * the info-loading state, while the sign-up button moves to the sign-up state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class LoginMenuUIController : UIBaseController
{
    private LoginMenuUIView loginMenuUIView;

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();

        // The as-cast yields null when baseView is not a LoginMenuUIView, and every handler below
        // dereferences this field.
        loginMenuUIView = baseView as LoginMenuUIView;
    }

		protected override void OnUpdate()
		{
				base.OnUpdate();
		}

		public override void OnEnter()
    {
        base.OnEnter();

        Initialize();
        // Listeners are added on every entry and removed on every exit, so the two must stay
        // paired or a re-entered screen would fire each handler twice.
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();

        // Listeners are detached before Clean, so no click reaches a view that is being reset.
        RemoveListener();
        loginMenuUIView.Clean();
    }

    public override void Initialize()
    {
        loginMenuUIView.Init();
    }

    private void AddListener()
    {
        loginMenuUIView.btnClose.onClick.AddListener(OnClickCloseDisclaimer);
        loginMenuUIView.btnDisclaimer.onClick.AddListener(OnClickShowDisclaimer);
        loginMenuUIView.btnLogin.onClick.AddListener(OnClickLogin);
        loginMenuUIView.btnSignUp.onClick.AddListener(OnClickSignUp);
    }

    private void RemoveListener()
    {
        loginMenuUIView.btnClose.onClick.RemoveListener(OnClickCloseDisclaimer);
        loginMenuUIView.btnDisclaimer.onClick.RemoveListener(OnClickShowDisclaimer);
        loginMenuUIView.btnLogin.onClick.RemoveListener(OnClickLogin);
        loginMenuUIView.btnSignUp.onClick.RemoveListener(OnClickSignUp);
    }

    private void OnClickCloseDisclaimer()
    {
        loginMenuUIView.ShowDisclaimer(false);
    }

    private void OnClickShowDisclaimer()
    {
        loginMenuUIView.ShowDisclaimer(true);
    }

    private void OnClickLogin()
    {
        LoginUser();
    }

    private void OnClickSignUp()
    {
        ShowNextState(UIAppState.SIGNUP_UI);
    }

    private void LoginUser()
    {
        string userName = loginMenuUIView.inputUserName.text;
        string password = loginMenuUIView.inputPassword.text;

        // Empty fields get the same message as a rejected password and never reach the server.
        if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
        {
            loginMenuUIView.ShowError(true, TextConstants.ERROR_INCORRECT_PASSWORD);
        }
        else
        {
            StartCoroutine(LoginUserToDBCoroutine(userName, password));
        }
    }

    IEnumerator LoginUserToDBCoroutine(string userName, string password)
    {
        appManager.loaderUIController.ShowLoader(true);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("usernamePost", userName);
        wwwForm.AddField("passwordPost", password);

        UnityWebRequest www = UnityWebRequest.Post(AppConstants.APP_LOGIN_URL, wwwForm);

        yield return www.SendWebRequest();

        bool isLogin = false;

        // The body must be an integer of at most 100 characters, so "Incorrect", an error page or
        // any text is rejected. For example "42" passes and becomes user id 42.
        if (www.downloadHandler.text.Equals("Incorrect") || www.downloadHandler.text.Length > 100 || !int.TryParse(www.downloadHandler.text, out _))
        {
            loginMenuUIView.ShowError(true, TextConstants.ERROR_INCORRECT_PASSWORD);
        }
        else
        {
            int idUser = 0;
            int.TryParse(www.downloadHandler.text, out idUser);

            PlayerPrefs.SetInt("USERID", idUser);

            User user = UserDataController.CreateUser(idUser);
            appManager.userController.SetCurrentUser(user);

            loginMenuUIView.ShowError(false, "");

            isLogin = true;
        }

        // The loader is hidden on both outcomes before any state change, which is why the switch
        // waits on isLogin instead of happening inside the success branch.
        appManager.loaderUIController.ShowLoader(false);

        if (isLogin)
        {
            ShowNextState(UIAppState.LOAD_INFO_UI);
        }
    }
}

// The splash, log in and sign up in the main scene, played from the start.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SplashLoginSignUpTests : AppTest
{
    /// <summary>
    /// Path prefixes for the login and sign-up canvases. Every field and button path below is built
    /// by appending a child name to one of these, which is why each ends with a slash.
    /// </summary>
    const string Login = "Canvas/LOGIN_UI/", SignUp = "Canvas/SIGNUP_UI/";

    /// <summary>
    /// Reads the alpha of the splash start text's colour anew on every call, so a RunUntil
    /// condition sees it change between frames. The pulse check needs it to rise above 0.9 and
    /// later fall below 0.1.
    /// </summary>
    static float StartTextAlpha => EngineHost.Find("Canvas/SPLASH_UI/txtStart").GetComponent<Text>().color.a;

    // The splash to its end, then start.
    static string PressStart()
    {
        // Right after Start the start button is still hidden, so clicking at once would miss it.
        // The screen is passed as the assert message, so it is printed when the button never
        // appears.
        Assert.True(RunUntil(() => Shows("Canvas/SPLASH_UI/btnStart")), Screen);
        return Do("click Canvas/SPLASH_UI/btnStart");
    }

    /// <summary>
    /// Types name, e-mail, password and confirmation into their four fields in that order, then
    /// submits. It returns the screen that follows the create click. The date fields are left as
    /// they are, and the stored birthday 2020-8-16 comes from them.
    /// </summary>
    static string Fill(string name, string email, string password, string confirm)
    {
        Do("type " + SignUp + "inputUserName " + name);
        Do("type " + SignUp + "inputEmail " + email);
        Do("type " + SignUp + "inputPassword " + password);
        Do("type " + SignUp + "inputConfirmPassword " + confirm);
        return Do("click " + SignUp + "btnCreateAccount");
    }

    [Fact]
    public void SplashEndsInAPulsingStartThatLeadsToLoginOrForAKeptUserToLoading()
    {
        Assert.Contains("Canvas/SPLASH_UI/_videoPlayer [video 1.0/3.0s playing]", Start());
        Assert.False(Shows("Canvas/SPLASH_UI/btnStart"));
        Assert.True(RunUntil(() => Shows("Canvas/SPLASH_UI/btnStart")), Screen);
        // `&&` runs the second wait only if the first succeeds, so the alpha must go high and then
        // low, in that order. That ordering is the pulse.
        Assert.True(RunUntil(() => StartTextAlpha > 0.9f, 2) && RunUntil(() => StartTextAlpha < 0.1f, 2));

        // Printed collects what is written while the click runs. The click sound is checked
        // through the audio line it prints.
        Assert.Contains("Audio plays: click", Printed(() => Do("click Canvas/SPLASH_UI/btnStart")));
        Assert.True(Shows("Canvas/LOGIN_UI"), Screen);
        LogIn("ana", "ana123");
        Assert.True(Shows("Canvas/LOAD_INFO_UI"), Screen);

        // A restart with the same data keeps the user: start leads past the login.
        Start();
        // Start is run again without clearing data, so the login from above is still kept.
        PressStart();
        // Pressing start now goes straight to loading and the login canvas never shows.
        Assert.True(Shows("Canvas/LOAD_INFO_UI"), Screen);
        Assert.False(Shows("Canvas/LOGIN_UI"), Screen);
    }

    [Fact]
    public void LoginKeepsTheSeededUserAndLeadsToLoadingAndTheDisclaimerOpensAndShuts()
    {
        Start();
        PressStart();
        // The disclaimer panel's close button appears in the returned screen only while the panel
        // is open. After closing, no line of the screen names the panel.
        Assert.Contains(Login + "rectDisclaimerPanel/btnClose [button]", Do("click " + Login + "btnDisclaimer"));
        Assert.DoesNotContain("rectDisclaimerPanel", Do("click " + Login + "rectDisclaimerPanel/btnClose"));

        LogIn("bob", "bob123");
        Assert.True(Shows("Canvas/LOAD_INFO_UI"), Screen);
        Assert.False(Shows("Canvas/LOGIN_UI"), Screen);
        // The login stores bob's seeded id, 32, both in PlayerPrefs under USERID and on the app's
        // current user.
        Assert.Equal(32, PlayerPrefs.GetInt("USERID"));
        Assert.Equal(32, AppManager.Instance.userController.currentUser.ID);
    }

    [Fact]
    public void LoginRefusesEmptyFieldsWithoutTheServerAndAWrongPassword()
    {
        Start();
        PressStart();
        // With the server away an empty reply would count as a login: the empty form never asks,
        // and a filled one is refused (it went on as user 0).
        Assert.Contains(Login + "txtError \"Incorrect username or password\"", Offline(() => Do("click " + Login + "btnLogin")));
        // With the server unreachable, the empty form and a correct filled one both end on the
        // same error text.
        Assert.Contains(Login + "txtError \"Incorrect username or password\"", Offline(() => LogIn("ana", "ana123")));
        Assert.False(PlayerPrefs.HasKey("USERID"));

        LogIn("ana", "wrong");
        Assert.Contains(Login + "txtError \"Incorrect username or password\"", Screen);
        Assert.True(Shows("Canvas/LOGIN_UI") && !Shows("Canvas/LOAD_INFO_UI"), Screen);
        // Neither the offline attempts nor the wrong password may leave a USERID key behind.
        Assert.False(PlayerPrefs.HasKey("USERID"));
    }

    [Fact]
    public void SignUpCreatesTheAccountThatThenLogsIn()
    {
        Start();
        PressStart();
        // The sign-up button opens the form, and Back returns to the login with the form hidden.
        Assert.Contains(SignUp + "btnCreateAccount [button]", Do("click " + Login + "btnSignUp"));
        Do("click " + SignUp + "btnBack");
        Assert.True(Shows("Canvas/LOGIN_UI") && !Shows("Canvas/SIGNUP_UI"), Screen);
        Do("click " + Login + "btnSignUp");

        string popup = Fill("zed", "zed@mail.example", "pw1", "pw1");
        Assert.Contains("Canvas/Popup/txtTitle \"SUCCESS\"", popup);
        // Single fails if there is no user named zed or more than one, so exactly one account was
        // made.
        var user = Store.Users.Single(u => u.Name == "zed");
        Assert.Equal(("pw1", "zed@mail.example", "2020-8-16"), (user.Password, user.Email, user.Birthday));

        // Confirming closes the popup and returns to the login.
        Assert.DoesNotContain("Canvas/Popup", Do("click Canvas/Popup/btnConfirm"));
        Assert.True(Shows("Canvas/LOGIN_UI") && !Shows("Canvas/SIGNUP_UI"), Screen);
        LogIn("zed", "pw1");
        Assert.True(Shows("Canvas/LOAD_INFO_UI"), Screen);
        // The id the login stores is the one the store gave the new account.
        Assert.Equal(user.Id, PlayerPrefs.GetInt("USERID"));
    }

    [Fact]
    public void SignUpErrorsEachShowTheirOwnAndCreateNothing()
    {
        Start();
        PressStart();
        Do("click " + Login + "btnSignUp");
        // Picks the one sign-up error line from a screen. Single fails the test if there are zero
        // such lines or several.
        string Error(string screen) => screen.Split('\n').Single(l => l.StartsWith(SignUp + "txtError"));

        // Each submission breaks one check. The name ana is taken, and zed@mail is not accepted as
        // an address.
        Assert.Contains("This username is already taken", Error(Fill("ana", "zed@mail.example", "pw1", "pw1")));
        Assert.Contains("Please enter a valid e-mail address", Error(Fill("zed", "zed@mail", "pw1", "pw1")));
        Assert.Contains("This e-mail is already linked to an account", Error(Fill("zed", "bob@mail.example", "pw1", "pw1")));
        // The confirmation is read from its own field (it was read from the password field).
        Assert.Contains("The passwords do not match", Error(Fill("zed", "zed@mail.example", "pw1", "pw2")));
        // Typing nothing empties the day field, so the date check is the one that fails. The next
        // line types 16 back, so later submissions have a full date again.
        Do("type " + SignUp + "inputDay ");
        Assert.Contains("Please enter your date of birth", Error(Fill("zed", "zed@mail.example", "pw1", "pw1")));
        Do("type " + SignUp + "inputDay 16");

        // With the server away the account is not made: an error, not a loader left showing.
        string screen = Offline(() => Fill("zed", "zed@mail.example", "pw1", "pw1"));
        // The error line holds the quoted word ERROR.
        Assert.Contains("\"ERROR\"", Error(screen));
        Assert.False(Shows("Canvas/LoaderUI"), screen);

        // The user count must still be 6 after all these attempts, so none of them may have added
        // zed.
        Assert.Equal(6, Store.Users.Count);
        Assert.DoesNotContain("Canvas/Popup", Screen);
    }
}

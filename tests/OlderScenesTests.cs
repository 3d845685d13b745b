// The older per-scene scripts, each started by its scene as the example builds it, with the
// PlayerPrefs that the scene before it would have kept.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base for the older per-scene tests: helpers to seed and read PlayerPrefs, to read the active
/// scene's name and to fetch a component by its hierarchy path. H is the prefix that every expected
/// picture and video URL starts with, followed by the owner's id, as in H +
/// "33/images/profile/profile33.png".
/// </summary>
public abstract class OlderSceneTest : AppTest
{
    protected const string H = "https://app.video-contest.example/web/resources/";

    // Keeps PlayerPrefs as name, value pairs (an int value is kept as an int).
    protected static void Keep(params object[] kv)
    {
        // Walks the arguments two at a time, key then value. An int value goes through SetInt and
        // any other value is cast to string, so Keep("User_ID", 33, "User_Name", "leo") stores one
        // int and one string. An odd count throws IndexOutOfRangeException on the missing value,
        // and a value that is neither int nor string throws InvalidCastException.
        for (int i = 0; i < kv.Length; i += 2)
            if (kv[i + 1] is int n) PlayerPrefs.SetInt((string)kv[i], n);
            else PlayerPrefs.SetString((string)kv[i], (string)kv[i + 1]);
    }

    /// <summary>
    /// Reads keys as strings only, so keys kept as ints, such as User_ID, are checked with
    /// PlayerPrefs.GetInt instead; Unity's GetString gives "" for an absent key.
    /// </summary>
    protected static string Pref(string key) => PlayerPrefs.GetString(key);

    /// <summary>
    /// The name of the scene active after a Start or Do, which is how the tests see which scene a
    /// script loaded.
    /// </summary>
    protected static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Used where the screen text is not enough, such as reading a button's normal colour.
    /// </summary>
    protected static T Get<T>(string path) => EngineHost.Find(path).GetComponent<T>();
}

/// <summary>
/// Each test seeds what the earlier scene would have kept, starts one scene by name, drives it with
/// Do commands (or calls a method by name), and then checks the loaded scene, the kept prefs and
/// the lines of the screen text.
/// </summary>
public class OlderScenesTests : OlderSceneTest
{
    [Fact]
    public void IntroPlaysAndLoadsIntroApp3SecondsAfterItsEnd()
    {
        // The screen line shows the clip's position, length and state, and the banner URL is
        // already kept when the intro starts.
        Assert.Contains("VideoIntro/PreLoadingScreen/player [video 1.0/3.0s playing]", Start("VideoIntro"));
        Assert.Equal(H + "events/image1.png", Pref("Banner_Img"));
        // Three seconds on the scene has not changed, and one second later it has, which brackets
        // the delay after the clip ends.
        Do("wait 3");
        Assert.Equal("VideoIntro", Scene);
        Do("wait 1");
        Assert.Equal("IntroApp", Scene);
    }

    /// <summary>
    /// Both scenes run the same check: a kept User_ID skips login entirely.
    /// </summary>
    [Theory]
    [InlineData("VideoIntro")]
    [InlineData("TryScript")] // on a first start too, before domain.php has answered
    public void KeptUserHasTheProfileKeptAndLoadsTheMainScene(string scene)
    {
        // With this bio value and no banner in the store, the checks below expect neither
        // User_Biography nor Banner_Img to be written.
        Store.Users.Find(u => u.Id == 33).Bio = "vacio";
        Store.Banner = null;
        // Only the id is seeded, as an int; name and picture URLs must come from the server.
        Keep("User_ID", 33);
        Start(scene);
        Assert.Equal("NewUIExample", Scene);
        Assert.Equal("eve", Pref("User_Name"));
        Assert.Equal(H + "33/images/profile/profile33.png", Pref("User_Profile_Picture"));
        Assert.Equal(H + "33/images/background/background33.png", Pref("User_Background_Picture"));
        Assert.False(PlayerPrefs.HasKey("User_Biography"));
        Assert.False(PlayerPrefs.HasKey("Banner_Img"));

        // Without a network the kept user still reaches the main scene, and the domain and profile stay.
        string domain = Pref("Domain");
        // The restart runs inside Offline, and the tuple compares scene, domain and name in one
        // assert, proving that the values from the online run are not overwritten.
        Offline(() => Start(scene));
        Assert.Equal(("NewUIExample", domain, "eve"), (Scene, Pref("Domain"), Pref("User_Name")));
    }

    [Fact]
    public void LoginShowsTheMessageOrTheErrorOrKeepsTheUser()
    {
        Start("IntroApp");
        // An empty login writes to the Messages text (note the leading space), not to the error
        // text that a wrong password uses.
        Assert.Contains("IntroApp/Login/Messages \" Incorrect username or password!\"", Do("call IntroApp/Login LogIn"));
        Do("type IntroApp/Login/usr ana");
        Do("type IntroApp/Login/psswd bad");
        Assert.Contains("IntroApp/Login/error \"Incorrect username or password!\"", Do("call IntroApp/Login LogIn"));
        Do("type IntroApp/Login/psswd ana123");
        Do("call IntroApp/Login LogIn");
        // A correct login keeps user 31 as an int, and the name arrives only after the
        // LoadInfoPlayer scene has run.
        Assert.Equal(31, PlayerPrefs.GetInt("User_ID"));
        Assert.Equal("ana", Pref("User_Name")); // through LoadInfoPlayer
        Assert.Equal("NewUIExample", Scene);

        Start("IntroApp");
        Do("type IntroApp/Login/usr ana");
        Do("type IntroApp/Login/psswd ana123");
        // Offline, valid credentials get the same error text as a wrong password, and both the
        // scene and the id kept by the first login are left as they were.
        Assert.Contains("IntroApp/Login/error \"Incorrect username or password!\"", Offline(() => Do("call IntroApp/Login LogIn")));
        Assert.Equal(("IntroApp", 31), (Scene, PlayerPrefs.GetInt("User_ID")));
        // Skip replaces the kept id with 12 and goes on to the main scene.
        Do("call IntroApp/Login Skip");
        Assert.Equal(12, PlayerPrefs.GetInt("User_ID"));
        Assert.Equal("NewUIExample", Scene);
    }

    [Fact]
    public void LoadInfoPlayerKeepsTheProfileFromInfouser()
    {
        Keep("User_ID", 32);
        Start("LoadInfoPlayer");
        Assert.Equal("NewUIExample", Scene);
        // The counts are kept as strings, not ints, so they are read with Pref.
        Assert.Equal(("bob", "2", "2", "2"), (Pref("User_Name"), Pref("User_Followers"), Pref("User_Following"), Pref("User_Posts")));
        Assert.Equal(H + "32/images/profile/profile32.png", Pref("User_Profile_Picture"));
        Assert.Equal(H + "events/image1.png", Pref("Banner_Img"));

        // Offline, the values from the online run survive and the main scene is still reached.
        Offline(() => Start("LoadInfoPlayer"));
        Assert.Equal(("NewUIExample", "bob", "2"), (Scene, Pref("User_Name"), Pref("User_Posts")));
    }

    [Fact]
    public void LoadInfoKeepsItsSampleAndShowsTheProfile()
    {
        // No prefs are seeded: the scene shows its own sample profile and keeps User_ID 31
        // regardless.
        string screen = Start("LoadInfo");
        Assert.Contains("Profile/ProfileManager/usrName \"Mirela\"", screen);
        Assert.Contains("Profile/ProfileManager/profileBio \"Biografia mirela\"", screen);
        Assert.Equal(31, PlayerPrefs.GetInt("User_ID"));
    }

    [Fact]
    public void ProfileShowsTheKeptUserCountsPicturesAndGrid()
    {
        // User_Posts is seeded as "9", but the screen shows "2 Posts" below, so the counts shown
        // come from the server and not from the kept pref.
        Keep("User_ID", 36, "User_Name", "leo", "User_Posts", "9",
            "User_Profile_Picture", H + "36/images/profile/profile36.png", "User_Background_Picture", H + "36/images/background/background36.png");
        string screen = Start("Profile");
        foreach (string shown in new[] { "usrName \"leo\"", "nPost \"2 Posts\"", "nFollowers \"0 Followers\"", "nFollow \"1 Following\"",
            "profileUsrImageEdit [image profile36.png", "banner [image image1.png", "Preview1 [button] [image t112.png", "Preview1/Frame [image frameE" })
            Assert.Contains("Profile/ProfileManager/" + shown, screen);
        Assert.Contains("Profile/LoadPictureScript/profileUsrImage [image profile36.png", screen);
        // The downloaded pictures are saved under a folder named from the kept User_Name.
        Assert.True(File.Exists(Path.Combine(data, "leo's profile", "profile.png")));
        Assert.True(File.Exists(Path.Combine(data, "leo's profile", "background.png")));

        // The first cell holds a video, so it opens the preview with the thumbnail and video URLs
        // kept and Back_Route set to Profile.
        Do("click Profile/ProfileManager/Preview1");
        Assert.Equal(("VideoCommentsPreview", H + "36/videos/t112.png", H + "36/videos/v112.mp4", "Profile"),
            (Scene, Pref("Video_Preview"), Pref("Video_Id"), Pref("Back_Route")));
        Start("Profile");
        // User 36 has two videos, so the third cell is empty and leads to recording instead.
        Do("click Profile/ProfileManager/Preview3");
        Assert.Equal("AugmentedMenu", Scene);

        // A picture that fails to download is not saved, so the next start saves and shows the right one.
        Directory.Delete(Path.Combine(data, "leo's profile"), true);
        // Bad URL on a clean folder: the start fails to download and saves nothing. After the good
        // URL is restored, the next start shows the 16x16 picture it saved as profile.png.
        Keep("User_Profile_Picture", H + "36/images/profile/gone.png");
        Start("Profile");
        Keep("User_Profile_Picture", H + "36/images/profile/profile36.png");
        Assert.Contains("Profile/ProfileManager/profileUsrImage [image profile.png 16x16]", Start("Profile"));

        // With no videos every cell opens recording.
        Store.Videos.RemoveAll(v => v.Owner == 36);
        Start("Profile");
        Do("click Profile/ProfileManager/Preview1");
        Assert.Equal("AugmentedMenu", Scene);
    }

    [Fact]
    public void ProfileButtonsLoadTheirScenesAndLogoutClearsThePrefs()
    {
        Keep("User_ID", 36, "User_Name", "leo");
        // Back_Route is cleared before each start, so every pass proves that its own method wrote
        // "Profile".
        foreach (var (method, scene) in new[] { ("OnPressFollowing", "MenuFollowerAndFollowing"), ("goSing", "AugmentedMenu"),
            ("goSearch", "SearchFriends"), ("goTopTen", "TopTen"), ("goShoot", "NewUIExample"), ("goSettings", "Settings") })
        {
            Keep("Back_Route", "");
            Start("Profile");
            Do("call Profile/ProfileManager " + method);
            Assert.Equal((scene, "Profile"), (Scene, Pref("Back_Route")));
        }
        // The follow keys left by the loop: type "2" lists the people followed, for user 36.
        Assert.Equal(("2", "36"), (Pref("Follow_Type"), Pref("Follow_ID")));
        Start("Profile");
        Do("key Escape");
        Assert.Equal("NewUIExample", Scene);
        Start("Profile");
        // Logout lands on the intro and deletes User_ID, so the next start would ask for a login.
        Do("call Profile/LogoutScript Logout");
        Assert.Equal("VideoIntro", Scene);
        Assert.False(PlayerPrefs.HasKey("User_ID"));
    }

    [Fact]
    public void ProfileVisitorShowsTheUserAndFollows()
    {
        // The visited user is kept as the string "34", while the visitor's own id is an int.
        Keep("User_ID", 31, "Profile_Visitor", "34", "Back_Route", "SearchFriends", "Banner_Img", H + "events/image1.png");
        string screen = Start("ProfileVisitor");
        foreach (string shown in new[] { "usrName \"dan\"", "nFollowers \"1 Followers\"", "nPost \"2 Posts\"", "followBtn \"Follow\" [button]",
            "profileUsrImage [image profile34.png", "profileBackGround [image background34.png", "banner [image image1.png" })
            Assert.Contains("ProfileVisitor/ProfileVisitorManager/" + shown, screen);
        Assert.Equal("dan", Pref("User_Name_Visitor"));
        // Following writes the pair (visitor, visited) to the store, raises the count from 1 to 2,
        // and replaces the button with a Following label.
        screen = Do("click ProfileVisitor/ProfileVisitorManager/followBtn");
        Assert.Contains((31, 34), Store.Follows);
        Assert.Contains("ProfileVisitor/ProfileVisitorManager/followingText \"Following\"", screen);
        Assert.Contains("ProfileVisitor/ProfileVisitorManager/nFollowers \"2 Followers\"", screen);
        Assert.DoesNotContain("followBtn", screen);
        // Type "1" is the followers list, the counterpart of the "2" used for the followed list.
        Do("call ProfileVisitor/ProfileVisitorManager pressFollowers");
        Assert.Equal(("MenuFollowerAndFollowing", "1", "34", "ProfileVisitor"), (Scene, Pref("Follow_Type"), Pref("Follow_ID"), Pref("Back_Route")));

        Keep("Profile_Visitor", "33", "Back_Route", "SearchFriends");
        // User 31 already follows user 33, so the Following label shows at start and there is no
        // button.
        Assert.Contains("ProfileVisitor/ProfileVisitorManager/followingText \"Following\"", Start("ProfileVisitor"));
        Assert.DoesNotContain("followBtn", Screen);
        // Escape returns to whatever Back_Route holds, here SearchFriends.
        Do("key Escape");
        Assert.Equal("SearchFriends", Scene);
    }

    [Fact]
    public void FollowListShowsOneRowAPersonOrTheNotice()
    {
        const string list = "MenuFollowerAndFollowing/FollowScrollList/";
        // Type "2" with id 33 lists the people user 33 follows, and the header shows user 33's
        // name.
        Keep("User_ID", 31, "Back_Route", "ProfileVisitor", "Profile_Visitor", "33", "Follow_Type", "2", "Follow_ID", "33");
        string screen = Start("MenuFollowerAndFollowing");
        Assert.Contains(list + "profileUserName \"eve\"", screen);
        Assert.Contains(list + "followingTitle \"Following\"", screen);
        Assert.Contains(list + "contentPanel/Row(Clone)/userName \"ana\"", screen);
        // Rows with the same name are told apart by "#n", counting from the second; the first has
        // no suffix.
        Assert.Contains(list + "contentPanel/Row(Clone)#2/userImage [image profile34.png", screen);
        Do("click " + list + "contentPanel/Row(Clone)#2/usrBtn");
        Assert.Equal(("ProfileVisitor", "34"), (Scene, Pref("Profile_Visitor")));

        // Type "1" for user 36, who has no followers, gives the notice and no rows at all.
        Keep("User_ID", 36, "Back_Route", "Profile", "Follow_Type", "1", "Follow_ID", "36");
        Assert.Contains(list + "noFollowers \"Nobody is following you at the moment\"", Start("MenuFollowerAndFollowing"));
        Assert.DoesNotContain("Row(Clone)", Screen);
        Do("click " + list + "Back");
        Assert.Equal("Profile", Scene);
    }

    [Fact]
    public void TopTenShowsTenRowsAndPlaysOne()
    {
        const string rows = "TopTen/TopTenScrollList/contentPanel/";
        Keep("Back_Route", "Profile");
        Start("TopTen");
        // Rows appear only after Search is called. The count takes screen lines that end in the
        // button marker, one per row.
        string screen = Do("call TopTen/TopTenScrollList Search");
        Assert.Equal(10, screen.Split('\n').Count(l => l.EndsWith("/topTenBtn [button]")));
        Assert.Contains(rows + "Row(Clone)/userName \"eve\"", screen);
        Assert.Contains(rows + "Row(Clone)/numberVotes \"15 votes\"", screen);
        // The top row's stars are shown as a fill fraction of one image, not as separate star
        // objects.
        Assert.Contains(rows + "Row(Clone)/StarsFill [image none fill 0.91]", screen);
        Assert.Contains(rows + "Row(Clone)#10/videoImage [image topprofile36.png", screen);
        // The path for row i adds "#i" only from the second row on. The colours expected are
        // yellow for the first, red for the second and third, and cyan for the fourth.
        Assert.Equal(new[] { Color.yellow, Color.red, Color.red, Color.cyan }, Enumerable.Range(1, 4)
            .Select(i => Get<Button>(rows + "Row(Clone)" + (i > 1 ? "#" + i : "") + "/topTenBtn").colors.normalColor));
        Do("click " + rows + "Row(Clone)#2/topTenBtn");
        // The second row's clip id is kept as Video_Shoot, and TopTen becomes the back route.
        Assert.Equal(("ShootSingleVideo", "101", "TopTen"), (Scene, Pref("Video_Shoot"), Pref("Back_Route")));

        Keep("Back_Route", "Profile");
        Start("TopTen");
        Do("key Escape");
        Assert.Equal("Profile", Scene);
        Start("TopTen");
        // BackScene always goes to the main scene, while Escape follows Back_Route.
        Do("call TopTen/TopTenScrollList BackScene");
        Assert.Equal("NewUIExample", Scene);
    }

    [Fact]
    public void TopTenRowsShowTheirOwnPicturesAndFewerThanTen()
    {
        const string row = "TopTen/TopTenScrollList/contentPanel/Row(Clone)/";
        string eve = Store.Full("33/images/profile/profile33.png");
        // Moving the file makes the first row's picture fail; moving it back lets a fresh Search
        // load it.
        File.Move(eve, eve + ".gone"); // the first row's picture fails to load, then comes back
        Assert.Contains(row + "videoImage [image none]", Start("TopTen"));
        File.Move(eve + ".gone", eve);
        Assert.Contains(row + "videoImage [image topprofile33.png 16x16]", Do("call TopTen/TopTenScrollList Search"));
        // With one video left, one row is built, and its picture is reloaded from the changed path
        // with the new size.
        Store.Videos.RemoveAll(v => v.Id != 102); // bob's clip alone takes the first row, with a new picture
        File.Copy(Path.Combine(Application.dataPath, "bob.jpg"), Store.Full(Store.Users.Find(u => u.Id == 32).Picture = "32/bob.jpg"));
        string screen = Do("call TopTen/TopTenScrollList Search");
        Assert.Contains(row + "userName \"bob\"", screen);
        Assert.Contains(row + "videoImage [image topbob.jpg 64x64]", screen);
        Assert.DoesNotContain("Row(Clone)#2", screen);
    }

    [Fact]
    public void SearchListsOthersWithTheirFollowStateAndFollows()
    {
        const string list = "SearchFriends/UserScrollList/";
        Keep("User_ID", 31, "Back_Route", "Profile");
        Start("SearchFriends");
        // Only user 34 matches "n" among the others: the searching user 31 is left out even though
        // its name matches, and the missing "#2" shows a single row.
        Do("type " + list + "searchInput n");
        string screen = Do("call SearchFriends/UserScrollList Search");
        Assert.Contains(list + "contentPanel/Row(Clone)/userName \"dan\"", screen);
        Assert.Contains(list + "contentPanel/Row(Clone)/followObj \"Follow\" [button]", screen);
        Assert.DoesNotContain("\"ana\"", screen);
        Assert.DoesNotContain("#2", screen);
        Do("click " + list + "contentPanel/Row(Clone)/followObj");
        Assert.Contains((31, 34), Store.Follows);

        // The row comes back from the pool for bob, whom ana follows.
        Do("type " + list + "searchInput b");
        screen = Do("call SearchFriends/UserScrollList Search");
        Assert.Contains(list + "contentPanel/Row(Clone)/userName \"bob\"", screen);
        Assert.Contains(list + "contentPanel/Row(Clone)/followingText \"Following\"", screen);
        Do("click " + list + "contentPanel/Row(Clone)/usrBtn");
        Assert.Equal(("ProfileVisitor", "32"), (Scene, Pref("Profile_Visitor")));

        Start("SearchFriends");
        Do("type " + list + "searchInput zzz");
        // No match shows the notice text, and Escape returns to Back_Route.
        Assert.Contains(list + "textoResultado \"No users found\"", Do("call SearchFriends/UserScrollList Search"));
        Do("key Escape");
        Assert.Equal("Profile", Scene);
    }
}

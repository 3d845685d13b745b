// The own profile: pictures, counts, banner and grid; editing it; the follower and
// following lists; the change-picture buttons; logout; and the panel's buttons.
using System.IO;
using System.Linq;
using UnityEngine;
using Video = VideoContestServer.Video;
using Xunit;

/// <summary>
/// Checks user 31's own profile panel, and for one test another user's: what it shows, its sliding
/// edit and follow panels, picture changes, logout and the navigation buttons.
/// </summary>
public class ProfileTests : AppTest
{
    const string P = "Canvas/PROFILE_UI/", Edit = P + "editProfileView/", Follow = P + "followView/";
    const string Cell = P + "rectVideoContent/ProfileVideoPrefab(Clone)";

    /// <summary>
    /// Signs in with the given credentials and opens the profile, returning the screen text.
    /// </summary>
    static string Profile(string name = "ana", string password = "ana123")
    {
        SignIn(name, password);
        return Do("click Canvas/VIDEO_UI/btnProfile");
    }

    // The bottom offset the panels slide by: 200 in, the screen height out.
    static float Offset(string path) => EngineHost.Find(path).GetComponent<RectTransform>().offsetMin.y;

    [Fact]
    public void OwnProfileShowsPicturesCountsBannerAndGridThenReadsPicturesFromTheCache()
    {
        // Follower, following and post counts come from the server; the grid has three cells,
        // newest first, and no fourth.
        string s = Profile();
        Assert.Contains(P + "txtUsername \"ana\"", s);
        Assert.Contains(P + "imgUserProfilePic [image anaProfile", s);
        Assert.Contains(P + "imgUserBackground [image anaBackground", s);
        Assert.Contains(P + "txtFollowers \"4\"", s);
        Assert.Contains(P + "txtFollowing \"2\"", s);
        Assert.Contains(P + "txtPost \"2\"", s);
        Assert.Contains(P + "imgUserBanner [image image1.png", s);
        Assert.Contains(Cell + "/imgVideo [image t113", s);
        Assert.Contains(Cell + "/imgVideoFrame [image frameB", s);
        Assert.Contains(Cell + "#3/imgVideo [image t101", s);
        Assert.Contains(Cell + "#3/txtVotes \"12\"", s);
        Assert.DoesNotContain(Cell + "#4", s);
        Assert.Contains(P + "btnLogout [button]", s);
        Assert.Contains(P + "btnEditProfile [button]", s);
        // The own profile lacks the Follow and user buttons that a visited profile shows.
        Assert.DoesNotContain(P + "btnFollow ", s);
        Assert.DoesNotContain(P + "btnUser", s);

        // The server's pictures go away and a draft without a thumbnail comes: the pictures are
        // read from the cache, and the new first cell shows no thumbnail (not the old t113).
        File.Delete(Store.Full(Store.Users.Single(u => u.Id == 31).Picture));
        Store.Videos.Add(new Video { Id = 120, Owner = 31, Type = "D", State = "B", File = "31/videos/v120.mp4" });
        // The video button returns to the video panel, whose player shows the first video;
        // reopening the profile reloads it.
        Assert.Contains("Canvas/VIDEO_UI/videoRawImage [raw v101.mp4", Do("click " + P + "btnVideo"));
        s = Do("click Canvas/VIDEO_UI/btnProfile");
        Assert.Contains(P + "imgUserProfilePic [image anaProfile", s);
        Assert.Contains(Cell + "/imgVideo [image none]", s);
        Assert.Contains(Cell + "#2/imgVideo [image t113", s);
    }

    [Fact]
    public void EditProfileSlidesInSavesAndKeepsTheNameWhenLeftEmpty()
    {
        Profile();
        // The edit panel sits at 1920 (hidden) and slides to 200 on open.
        Assert.Equal(1920, Offset(Edit + "rectEditProfile"));
        string s = Do("click " + P + "btnEditProfile");
        Assert.Equal(200, Offset(Edit + "rectEditProfile"));
        Assert.Contains(Edit + "inputUserName [input \"ana\"]", s);
        Assert.Contains(Edit + "inputBiography [input \"hola, soy ana\"]", s);
        // Typing nothing clears the name field; saving then keeps the old name but stores the new
        // bio, both on the server and in the cached user file.
        Do("type " + Edit + "inputUserName");
        Do("type " + Edit + "inputBiography new bio");
        s = Do("click " + Edit + "btnSave");
        Assert.Contains(Edit + "inputUserName [input \"ana\"]", s);
        var ana = Store.Users.Single(u => u.Id == 31);
        Assert.Equal(("ana", "new bio"), (ana.Name, ana.Bio));
        Assert.Contains("\"UserBiography\":\"new bio\"", File.ReadAllText(Path.Combine(data, "UserData", "31.json")));
        Do("click " + Edit + "btnBack");
        Assert.Equal(1920, Offset(Edit + "rectEditProfile"));
    }

    [Fact]
    public void FollowListsShowTheNobodyNoticeOrItemsThatOpenTheVisitorProfile()
    {
        // This user has no followers and follows exactly one user.
        Profile("kim", "kim123");
        string s = Do("click " + P + "btnFollowers");
        Assert.Equal(200, Offset(Follow + "rectFollow"));
        Assert.Contains(Follow + "txtTitle \"FOLLOWERS\"", s);
        Assert.Contains(Follow + "txtNotif \"No one follows you yet\"", s);
        Do("click " + Follow + "btnBack");
        Assert.Equal(1920, Offset(Follow + "rectFollow"));

        s = Do("click " + P + "btnFollowing");
        Assert.Contains(Follow + "txtTitle \"FOLLOWING\"", s);
        Assert.DoesNotContain("txtNotif", s);
        Assert.Contains(Follow + "rectContent/FollowItemPrefab(Clone)/txtName \"ana\"", s);
        Assert.Contains(Follow + "rectContent/FollowItemPrefab(Clone)/imgProfile [image profile31", s);
        Assert.DoesNotContain("FollowItemPrefab(Clone)#2", s);
        // A list item opens the visited profile in the same panel, with the user button in place
        // of logout.
        s = Do("click " + Follow + "rectContent/FollowItemPrefab(Clone)/btnItemView");
        Assert.Contains(P + "txtUsername \"ana\"", s);
        Assert.Contains(P + "btnUser [button]", s);
        Assert.DoesNotContain(P + "btnLogout", s);
    }

    [Fact]
    public void ChangePictureButtonsOpenThePhotoPanelForBackgroundAndProfile()
    {
        Profile();
        var ana = Store.Users.Single(u => u.Id == 31);
        // Background first, then profile. The checks below expect suffix _1 on the background and
        // _2 on the picture, following the loop's order.
        foreach (string button in new[] { "btnChangeBG", "btnChangeProfile" })
        {
            Assert.Contains(Edit + "btnSave", Do("click " + P + "btnEditProfile"));
            Assert.Contains("Canvas/PHOTO_UI/btnTakePhoto [button]", Do("click " + Edit + button));
            Do("click Canvas/PHOTO_UI/btnTakePhoto");
            // The confirm popup is awaited for up to 5 s, and a second passes before confirming.
            Assert.True(RunUntil(() => Shows("Canvas/Popup/btnConfirm"), 5), Screen);
            Do("wait 1");
            Do("click Canvas/Popup/btnConfirm");
            Assert.True(RunUntil(() => Shows(P + "btnEditProfile"), 10), Screen);
            Do("wait 1");
        }
        Assert.Matches(@"background/background31_1\.jpg$", ana.Background);
        Assert.Matches(@"profile/profile31_2\.jpg$", ana.Picture);
    }

    [Fact]
    public void LogoutAsksAndOnYesLeadsToLoginAndARestartSignedOut()
    {
        Profile();
        Assert.Contains("Canvas/Popup/txtTitle \"LOG OUT\"", Do("click " + P + "btnLogout"));
        string s = Do("click Canvas/Popup/btnCancel");
        Assert.DoesNotContain("Canvas/Popup", s);
        Assert.Contains(P + "btnLogout", s);
        Do("click " + P + "btnLogout");
        Assert.Contains("Canvas/LOGIN_UI/btnLogin [button]", Do("click Canvas/Popup/btnConfirm"));
        // Confirmed logout shows the login view and sets USERID to -1.
        Assert.Equal(-1, PlayerPrefs.GetInt("USERID"));

        // Start with no scene restarts the app; signed out, the splash leads to login.
        Start();
        Assert.True(RunUntil(() => Shows("Canvas/SPLASH_UI/btnStart")), Screen);
        Assert.Contains("Canvas/LOGIN_UI/btnLogin [button]", Do("click Canvas/SPLASH_UI/btnStart"));
    }

    [Fact]
    public void PanelButtonsLeadToSearchRecordTopTenPreviewAndAfterADeleteToLoading()
    {
        Profile();
        Assert.Contains("Canvas/SEARCH_UI/btnSearch [button]", Do("click " + P + "btnSearch"));
        Do("click Canvas/SEARCH_UI/btnBack");
        Assert.Contains("Canvas/RECORD_UI/btnRecord [button]", Do("click " + P + "btnRecord"));
        Do("click Canvas/RECORD_UI/btnBack");
        Assert.Contains("Canvas/TOP_UI/btnBack [button]", Do("click " + P + "btnMenu"));
        Do("click Canvas/TOP_UI/btnBack");
        Do("click Canvas/VIDEO_UI/btnProfile");

        // Deleting the third cell (101) takes two confirms, the question and then the success.
        // Afterwards the video panel plays the next video, 102.
        Assert.Contains("Canvas/VIDEO_PREVIEW_UI/rawImageVideo [raw v101.mp4", Do("click " + Cell + "#3/btnVideo"));
        Do("click Canvas/VIDEO_PREVIEW_UI/btnDelete");
        Do("click Canvas/Popup/btnConfirm");
        Do("click Canvas/Popup/btnConfirm");
        Assert.DoesNotContain(Store.Videos, v => v.Id == 101);
        Do("click " + P + "btnVideo");
        Assert.True(RunUntil(() => Shows("Canvas/VIDEO_UI")), Screen);
        Do("wait 1");
        Assert.Contains("Canvas/VIDEO_UI/videoRawImage [raw v102.mp4", Screen);
    }
}

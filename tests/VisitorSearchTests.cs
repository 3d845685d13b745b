// Other users' profiles (visitor mode), following them and searching users, in the main scene.
// The feed's first clip, 101, is ana's; leo (36) follows only bob; ana (31) follows bob and eve.
using System.IO;
using System.Linq;
using Xunit;

public class VisitorSearchTests : AppTest
{
    /// <summary>
    /// Item is the first search result. Later results are addressed as Item + "#n".
    /// </summary>
    const string P = "Canvas/PROFILE_UI/", S = "Canvas/SEARCH_UI/", Item = S + "rectContent/SearchItemPrefab(Clone)";

    // Signs in and opens the profile of the uploader of the clip playing.
    static string VisitUploader(string name, string password)
    {
        // Signs in as the given user and opens the profile of the uploader of the clip playing,
        // 101's uploader ana. Returns the screen one second later.
        SignIn(name, password);
        Do("click Canvas/VIDEO_UI/visitorImagePanel/btnVisitorProfile");
        return Do("wait 1");
    }

    [Fact]
    public void ClipUploaderShowsTheirProfileWithTheFollowButton()
    {
        // leo sees ana's counts: 2 posts, 4 followers and 2 following. Both of her posted
        // thumbnails are shown.
        string screen = VisitUploader("leo", "leo123");
        Assert.Contains(P + "txtUsername \"ana\"", screen);
        Assert.Contains(P + "imgUserProfilePic [image profile31.png", screen);
        Assert.Contains(P + "imgUserBackground [image background31.png", screen);
        Assert.Contains(P + "txtPost \"2\"", screen);
        Assert.Contains(P + "txtFollowers \"4\"", screen);
        Assert.Contains(P + "txtFollowing \"2\"", screen);
        Assert.Contains("imgVideo [image t107 ", screen);
        Assert.Contains("imgVideo [image t101 ", screen);
        Assert.DoesNotContain("t113", screen); // her draft
        Assert.Contains(P + "btnUser [button]", screen);
        // leo does not follow ana, so the follow button shows instead of the following mark.
        Assert.Contains(P + "btnFollow [button]", screen);
        Assert.DoesNotContain(P + "goFollowing", screen);
        // A visited profile has no logout or edit button.
        Assert.DoesNotContain(P + "btnLogout", screen);
        Assert.DoesNotContain(P + "btnEditProfile", screen);
    }

    [Fact]
    public void OwnIdAsVisitorShowsTheOwnProfile()
    {
        // ana reaching her own id through the visitor button gets her own profile. It has logout
        // and edit, and neither follow control.
        string screen = VisitUploader("ana", "ana123");
        Assert.Contains(P + "txtUsername \"ana\"", screen);
        Assert.Contains(P + "btnLogout [button]", screen);
        Assert.Contains(P + "btnEditProfile [button]", screen);
        Assert.DoesNotContain(P + "btnUser", screen);
        Assert.DoesNotContain(P + "btnFollow [", screen);
        Assert.DoesNotContain(P + "goFollowing", screen);
    }

    [Fact]
    public void FollowButtonPostsTheFollowThenShowsTheMark()
    {
        // ana's picture is gone from the server: her name and counts still load.
        SignIn("leo", "leo123");
        // The picture is deleted only after signing in, just before the profile opens.
        File.Delete(Store.Full(Store.Users.Single(u => u.Id == 31).Picture));
        Do("click Canvas/VIDEO_UI/visitorImagePanel/btnVisitorProfile");
        string screen = Do("wait 1");
        Assert.Contains(P + "txtUsername \"ana\"", screen);
        Assert.Contains(P + "txtFollowers \"4\"", screen);
        Assert.Contains(P + "imgUserBackground [image background31.png", screen);
        // The missing picture does not leave the loader showing.
        Assert.False(Shows("Canvas/LoaderUI"), screen);

        // Following stores leo→ana as (36, 31) and swaps the button for the mark.
        screen = Do("click " + P + "btnFollow");
        Assert.Contains(P + "goFollowing \"FOLLOWING\"", screen);
        Assert.DoesNotContain(P + "btnFollow [", screen);
        Assert.Contains((36, 31), Store.Follows);
        Do("click " + P + "btnUser");
        screen = Do("wait 1");
        // Back on leo's own profile, his following count is 2: bob plus ana.
        Assert.Contains(P + "txtUsername \"leo\"", screen);
        Assert.Contains(P + "txtFollowing \"2\"", screen);
    }

    [Fact]
    public void TopTenVideoAndFollowerItemOpenTheirUsersProfiles()
    {
        SignIn("leo", "leo123");
        Do("click Canvas/VIDEO_UI/btnTopTen");
        Do("wait 1");
        // The fifth top-ten row is bob's video.
        Assert.Contains("txtName \"bob\"", Do("click Canvas/TOP_UI/rectContent/TopPrefab(Clone)#5/btnTopTen"));
        Do("click Canvas/SINGLE_VIDEO_UI/btnProfile");
        string screen = Do("wait 1");
        Assert.Contains(P + "txtUsername \"bob\"", screen);
        // leo already follows bob, so bob's profile shows the mark.
        Assert.Contains(P + "goFollowing \"FOLLOWING\"", screen);
        Assert.DoesNotContain(P + "btnFollow [", screen);

        // bob's followers list has ana first. Her item opens her profile with a follow button,
        // since leo does not follow her.
        Assert.Contains("txtName \"ana\"", Do("click " + P + "btnFollowers"));
        Do("click " + P + "followView/rectContent/FollowItemPrefab(Clone)/btnItemView");
        screen = Do("wait 1");
        Assert.Contains(P + "txtUsername \"ana\"", screen);
        Assert.Contains(P + "btnFollow [button]", screen);
    }

    [Fact]
    public void SearchListsMatchesButTheSearcherAndFollowsAndOpensAResult()
    {
        // The default SignIn user is ana, the searcher here.
        SignIn();
        Do("click Canvas/VIDEO_UI/btnProfile");
        Assert.Contains(S + "inputSearch [input \"\"]", Do("click " + P + "btnSearch"));
        // "e" matches exactly two users. eve is already followed and shows the mark, while leo
        // shows a follow button.
        Do("type " + S + "inputSearch e");
        string screen = Do("click " + S + "btnSearch");
        Assert.Contains(Item + "/txtUserName \"eve\"", screen);
        Assert.Contains(Item + "/imgProfile [image profile33.png", screen);
        Assert.Contains(Item + "/goFollowing \"FOLLOWING\"", screen);
        Assert.DoesNotContain(Item + "/btnFollow", screen);
        Assert.Contains(Item + "#2/txtUserName \"leo\"", screen);
        Assert.Contains(Item + "#2/btnFollow [button]", screen);
        Assert.DoesNotContain(Item + "#3", screen);

        // Following from the list stores ana→leo as (31, 36) and marks that item.
        screen = Do("click " + Item + "#2/btnFollow");
        Assert.Contains(Item + "#2/goFollowing \"FOLLOWING\"", screen);
        Assert.Contains((31, 36), Store.Follows);

        Do("click " + Item + "#2/btnProfile");
        screen = Do("wait 1");
        Assert.Contains(P + "txtUsername \"leo\"", screen);
        // leo now has one follower.
        Assert.Contains(P + "txtFollowers \"1\"", screen);
        Assert.Contains(P + "goFollowing \"FOLLOWING\"", screen);

        // Search again keeps the results, and the same one opens the profile again.
        Assert.Contains(Item + "#2/txtUserName \"leo\"", Do("click " + P + "btnSearch"));
        Do("click " + Item + "#2/btnProfile");
        Assert.Contains(P + "txtUsername \"leo\"", Do("wait 1"));
    }

    [Fact]
    public void SearchWithoutMatchShowsTheNoticeAndBackEmptiesTheList()
    {
        SignIn();
        Do("click Canvas/VIDEO_UI/btnProfile");
        Do("click " + P + "btnSearch");
        Do("type " + S + "inputSearch zed");
        // zed matches nobody, so the notice shows.
        Assert.Contains(S + "txtNotification \"No user found\"", Do("click " + S + "btnSearch"));
        Do("type " + S + "inputSearch ana");
        // ana matches only the searcher, so the list is empty and no notice shows.
        string screen = Do("click " + S + "btnSearch");
        Assert.DoesNotContain("txtNotification", screen);
        Assert.DoesNotContain(Item, screen);
        Do("type " + S + "inputSearch o");
        // "o" lists bob first.
        Assert.Contains(Item + "/txtUserName \"bob\"", Do("click " + S + "btnSearch"));

        // Back returns to the profile. Opening search again gives an empty input and no results.
        Assert.Contains(P + "txtUsername \"ana\"", Do("click " + S + "btnBack"));
        screen = Do("click " + P + "btnSearch");
        Assert.Contains(S + "inputSearch [input \"\"]", screen);
        Assert.DoesNotContain(Item, screen);
    }
}

// The top ten in the main scene: its ranked rows, one of its videos in the single video panel
// (shot with the crosshair or left to its end) and that panel's buttons.
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TopTenTests : AppTest
{
    /// <summary>
    /// Row is the first cloned top-ten row. Later rows are addressed as Row + "#n", starting at #2.
    /// </summary>
    const string Top = "Canvas/TOP_UI/", Row = Top + "rectContent/TopPrefab(Clone)", Single = "Canvas/SINGLE_VIDEO_UI/";

    /// <summary>
    /// Counts one vote-text line per row. The optional group matches both the first clone, which
    /// has no #n suffix, and all the later ones.
    /// </summary>
    static int Rows(string screen) => Regex.Matches(screen, @"TopPrefab\(Clone\)(#\d+)?/txtVote").Count;

    static string OpenTopTen()
    {
        // The click as Commands plays it, a frame at a time, so the loader is seen while loading.
        EngineHost.Find("Canvas/VIDEO_UI/btnTopTen").GetComponent<Button>().onClick.Invoke();
        // First the loader must appear, then it must go away with a tenth row shown. The screen
        // one second later is returned.
        Assert.True(RunUntil(() => Shows("Canvas/LoaderUI")), Screen);
        Assert.True(RunUntil(() => !Shows("Canvas/LoaderUI") && Shows(Row + "#10/txtName")), Screen);
        return Do("wait 1");
    }

    /// <summary>
    /// Clicks a row's play button, waits for the single video panel's name text, and returns the
    /// screen after one more second.
    /// </summary>
    static string PlayRow(string row)
    {
        Do("click " + row + "/btnTopTen");
        Assert.True(RunUntil(() => Shows(Single + "txtName")), Screen);
        return Do("wait 1");
    }

    [Fact]
    public void TopTenShowsEachRankedEntryOnceBestFirst()
    {
        SignIn();
        string top = OpenTopTen();
        // Ten rows, best first. The first row is eve with 15 votes and a star fill of 0.91, and
        // the tenth has 4 votes and a fill of 0.40.
        Assert.Equal(10, Rows(top));
        Assert.Contains(Row + "/imgProfilePic [image profile33 ", top);
        Assert.Contains(Row + "/starFill [image none fill 0.91]", top);
        Assert.Contains(Row + "/txtName \"eve\"", top);
        Assert.Contains(Row + "/txtVote \"15 Votes\"", top);
        Assert.Contains(Row + "#2/txtName \"ana\"", top);
        Assert.Contains(Row + "#2/imgProfilePic [image profile31 ", top);
        Assert.Contains(Row + "#10/txtVote \"4 Votes\"", top);
        Assert.Contains(Row + "#10/starFill [image none fill 0.40]", top);
        // Rank reads a row's imgMain colour. The first four rows differ from each other, and the
        // tenth shares the fourth's colour.
        Color Rank(string row) => EngineHost.Find(row + "/imgMain").GetComponent<Image>().color;
        Color[] colours = { Rank(Row), Rank(Row + "#2"), Rank(Row + "#3"), Rank(Row + "#4") };
        Assert.Equal(4, colours.Distinct().Count());
        Assert.Equal(colours[3], Rank(Row + "#10"));

        Assert.Contains("Canvas/VIDEO_UI/btnTopTen", Do("click " + Top + "btnBack"));
        Assert.True(RunUntil(() => Shows("Canvas/VIDEO_UI/btnTopTen")), Screen);
        // Going back and reopening still gives ten rows, not twenty.
        Assert.Equal(10, Rows(OpenTopTen()));
    }

    [Fact]
    public void NoEntriesLeaveTheTopTenEmpty()
    {
        SignIn();
        OpenTopTen();
        Do("click " + Top + "btnBack");
        // Only type E videos are treated as entries, so switching every video to D leaves nothing
        // to rank.
        foreach (var video in Store.Videos) video.Type = "D";
        EngineHost.Find("Canvas/VIDEO_UI/btnTopTen").GetComponent<Button>().onClick.Invoke();
        string top = Do("wait 1");
        Assert.Contains(Top + "btnBack [button]", top);
        // The list opens with just its back button, no rows, and no loader left showing.
        Assert.Equal(0, Rows(top));
        Assert.False(Shows("Canvas/LoaderUI"));
    }

    [Fact]
    public void ShootingATopTenVideoPostsItsScoreAndReturnsToTheVideoPanel()
    {
        SignIn();
        OpenTopTen();
        // The first row plays eve's video 103, a 6.0 second clip.
        string single = PlayRow(Row);
        Assert.Contains(Single + "txtName \"eve\"", single);
        Assert.Contains(Single + "imgVisitorProfile [image profile33 ", single);
        Assert.Contains(Single + "rawImageVideo [raw v103.mp4", single);
        Assert.Matches(@"SingleVideoPlayerPrefab\(Clone\)\S* \[video [0-9.]+/6\.0s playing\]", single);
        Assert.Matches(@"imgFillTimer \[image none fill 0\.[1-9]", single);
        Assert.False(Shows("Canvas/LoaderUI"));
        // ana (31) has no score on 103 before the shot.
        Assert.False(Store.Scores.ContainsKey((31, 103)));
        // Dragging the crosshair takes the shot and pauses the clip.
        string shot = Do("drag " + Single + "rectCrosshair 540 960");
        // The share of the clip played when the shot paused it.
        double played = double.Parse(Regex.Match(shot, @"\[video ([0-9.]+)/6\.0s paused\]").Groups[1].Value, CultureInfo.InvariantCulture);
        // The stored score is the played share as a percentage, give or take 1. For example, a
        // pause at 3.0 of 6.0 seconds gives 50, accepted from 49 to 51.
        Assert.InRange(Store.Scores[(31, 103)], played / 6 * 100 - 1, played / 6 * 100 + 1);
        // The shot also adds a vote to the 15 shown in the list.
        Assert.Equal(16, Store.Videos.Single(v => v.Id == 103).Votes);
        Assert.True(RunUntil(() => Shows(Single + "canvasGroupStars/imgRateStars")), Screen);
        // After the rating stars, the panel closes by itself and returns to the video panel.
        Assert.True(RunUntil(() => Shows("Canvas/VIDEO_UI/btnTopTen") && !Shows(Single)), Screen);
    }

    [Fact]
    public void AClipLeftToItsEndScoresFullAndShowsFiveStars()
    {
        SignIn();
        OpenTopTen();
        // The second row is ana's video 101, left to play to its end without a shot.
        string single = PlayRow(Row + "#2");
        Assert.Contains(Single + "txtName \"ana\"", single);
        Assert.Contains(Single + "imgVisitorProfile [image anaProfile ", single);
        Assert.True(RunUntil(() => Shows(Single + "canvasGroupStars/imgRateStars#5")), Screen);
        Assert.Equal(100, Store.Scores[(31, 101)]);
        Do("wait 3");
        // Counts star lines that end right after "[image none]", so half-filled stars are not
        // counted. Five means all stars are full.
        Assert.Equal(5, Regex.Matches(Screen, @"imgRateStars(#\d)? \[image none\]\n").Count);
        Assert.True(RunUntil(() => Shows("Canvas/VIDEO_UI/btnTopTen") && !Shows(Single)), Screen);
    }

    [Fact]
    public void TheSingleVideoButtonsLeadToCommentsProfileRecordAndBack()
    {
        SignIn();
        OpenTopTen();
        PlayRow(Row);
        Do("click " + Single + "btnBack");
        Assert.True(RunUntil(() => Shows(Row + "#10/txtName")), Screen);
        PlayRow(Row);
        // The comment button opens the preview of the same clip, and its seeded comment "wow" is
        // listed.
        Assert.Contains("Canvas/VIDEO_PREVIEW_UI/rawImageVideo [raw v103.mp4", Do("click " + Single + "btnComment"));
        Assert.Contains("txtComment \"wow\"", Screen);
        Do("click Canvas/VIDEO_PREVIEW_UI/btnBack");
        Assert.True(RunUntil(() => Shows(Single + "txtName")), Screen);
        Do("click " + Single + "btnBack");
        Assert.True(RunUntil(() => Shows("Canvas/VIDEO_UI/btnTopTen") && !Shows(Single)), Screen);

        OpenTopTen();
        // The fifth row is bob's, as the profile reached from it shows.
        PlayRow(Row + "#5");
        Assert.Contains("Canvas/RECORD_UI/btnRecord [button]", Do("click " + Single + "btnRecord"));
        Do("click Canvas/RECORD_UI/btnBack");
        Assert.True(RunUntil(() => Shows(Single + "txtName")), Screen);
        Do("click " + Single + "btnProfile");
        Assert.True(RunUntil(() => Shows("Canvas/PROFILE_UI/txtUsername")), Screen);
        Assert.Contains("Canvas/PROFILE_UI/txtUsername \"bob\"", Do("wait 1"));
    }

    // The network drops once the list is in: the rows whose video then fails to load take no click.
    [Fact]
    public void ARowWhoseVideoFailedToLoadTakesNoClick()
    {
        SignIn();
        // The click is invoked directly so the test can go offline between the list arriving and
        // the videos loading.
        EngineHost.Find("Canvas/VIDEO_UI/btnTopTen").GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => EngineHost.Find(Row) != null), Screen);
        Assert.True(Offline(() => RunUntil(() => !Shows("Canvas/LoaderUI") && Shows(Row + "#10/txtName"))), Screen);
        // The third row's video failed to load while offline, so the click opens nothing even
        // after two seconds.
        Do("click " + Row + "#3/btnTopTen");
        Assert.False(Shows(Single + "txtName"), Do("wait 2"));
        // The first row, whose video did load, still opens.
        Assert.Contains(Single + "txtName \"eve\"", PlayRow(Row));
    }
}

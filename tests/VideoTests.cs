// Loading, watching and rating the contest videos in the main scene, reset votes and the
// video panel's buttons, played as ana (31) against the server replacement.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class VideoTests : AppTest
{
    const string V = "Canvas/VIDEO_UI/";

    /// <summary>
    /// Where ana's user data (id 31) is saved under the data folder.
    /// </summary>
    string UserFile => Path.Combine(data, "UserData", "31.json");

    // ana has scored every entry on the server but these.
    static void ScoredAllBut(params int[] left)
    {
        // Gives ana a score of 50 on every type E video not listed. Only the listed entries stay
        // unscored on the server, and with no arguments all of them are scored.
        foreach (var v in Store.Videos.Where(v => v.Type == "E" && !left.Contains(v.Id))) Store.Scores[(31, v.Id)] = 50;
    }

    /// <summary>
    /// True once the server store holds any score from ana for that video.
    /// </summary>
    static bool AnaScored(int video) => Store.Scores.ContainsKey((31, video));

    // ana as kept on disk from an earlier run: tutorial off, these videos voted.
    void KeptUser(string voted)
    {
        // The folder is created first so that WriteAllText can create the file inside it.
        Directory.CreateDirectory(Path.GetDirectoryName(UserFile));
        // voted is written as the VideoIDList string, such as "101".
        File.WriteAllText(UserFile, "{\"ID\":31,\"ShowTutorial\":false,\"VideoIDList\":\"" + voted + "\"}");
    }

    [Fact]
    public void SkippedTutorialStaysOffAndAReturningUserLoadsTheProfileAtOnce()
    {
        SignIn();
        // Skipping the tutorial during SignIn saved ShowTutorial as false, and no engine errors
        // were logged.
        Assert.Contains("\"ShowTutorial\":false", File.ReadAllText(UserFile));
        Assert.Empty(EngineHost.Errors);
        // ana is renamed on the server only, so a name shown after the next load must have come
        // from the server.
        Store.Users.Find(u => u.Id == 31).Name = "anna";

        Start();
        Assert.True(RunUntil(() => Shows("Canvas/SPLASH_UI/btnStart")), Screen);
        Do("click Canvas/SPLASH_UI/btnStart");
        // No login and no tutorial: the load runs at once, with the name the server has now.
        Assert.True(RunUntil(() => Screen.Contains(V + "visitorImagePanel/visitorName \"anna\""), 10), Screen);
        Assert.Contains(V + "imgUser [image annaProfile", Screen);
        // The fresh name is also written to the saved file.
        Assert.Contains("\"UserName\":\"anna\"", File.ReadAllText(UserFile));

        // With the server away the load still ends on the video panel and keeps the saved profile.
        Start();
        Assert.True(RunUntil(() => Shows("Canvas/SPLASH_UI/btnStart")), Screen);
        Do("click Canvas/SPLASH_UI/btnStart");
        // Offline, the saved name stays anna rather than being overwritten.
        Assert.True(Offline(() => RunUntil(() => Shows("Canvas/VIDEO_UI"), 10)), Screen);
        Assert.Contains("\"UserName\":\"anna\"", File.ReadAllText(UserFile));
    }

    [Fact]
    public void FeedSkipsExcludedUploadersAndVotedVideosAndRetriesWithAResetWhenOneIsLeft()
    {
        Store.Users.Add(new VideoContestServer.User { Id = 277, Name = "zed" });
        Store.Videos.Add(new VideoContestServer.Video { Id = 100, Owner = 277, Type = "E", State = "E", File = "36/videos/v112.mp4" });
        // On the server ana has scored everything but 100, 101 and 102. The kept file marks 101 as
        // voted on this device.
        ScoredAllBut(100, 101, 102);
        KeptUser("101");
        // The server sends 100, 101, 102; 100's uploader is excluded and 101 voted, so one is left.
        string screen = SignIn();
        // After the retry no score of ana's remains on the server, including the 50s set by
        // ScoredAllBut.
        Assert.False(Store.Scores.Keys.Any(k => k.User == 31), "the retry resets the server's scores");
        // The one video left, 102, plays with bob as its uploader.
        Assert.Contains(V + "videoRawImage [raw v102.mp4", screen);
        Assert.Contains(V + "visitorImagePanel/visitorName \"bob\"", screen);
    }

    [Fact]
    public void TheClipPlaysWithTheUploaderTheTimerAndTheStarsAndIsKeptAsTheLastOne()
    {
        string screen = SignIn();
        Assert.Contains(V + "imgUser [image anaProfile", screen);
        Assert.Matches(V + @"videoPlayerPanel/\S+ \[video 1\.\d/5\.0s playing\]", screen);
        Assert.Contains(V + "videoRawImage [raw v101.mp4", screen);
        Assert.Contains(V + "visitorImagePanel/visitorImageUser [image anaProfile", screen);
        Assert.Contains(V + "visitorImagePanel/visitorName \"ana\"", screen);
        // The star panel fills as the clip plays. At sign-in the second star is half full, and a
        // second later the fourth star is.
        Assert.True(screen.Contains(V + "goStarRatingPanel/imgStars [image none]\n" + V + "goStarRatingPanel/imgStars#2 [image none fill 0.5"), screen);
        screen = Do("wait 1");
        Assert.True(screen.Contains(V + "goStarRatingPanel/imgStars#3 [image none]\n" + V + "goStarRatingPanel/imgStars#4 [image none fill 0.5"), screen);
        Assert.Matches(V + @"imageFill \[image none fill 0\.7", screen);
        // The playing clip is saved as the last one, 101.
        Assert.Contains("\"LastVideoID\":\"101\"", File.ReadAllText(UserFile));
    }

    [Fact]
    public void AShotPostsTheSharePlayedAClipLeftToItsEndPostsAHundredThenNoMoreVideos()
    {
        // Only 104 and 111 are left, so the feed holds those two and then ends.
        ScoredAllBut(104, 111);
        SignIn();
        string screen = Do("drag " + V + "rectCrosshair 540 960");
        Match at = Regex.Match(screen, @"\[video ([0-9.]+)/3\.0s paused\]");
        Assert.True(at.Success, screen);
        // The score equals the played share of the 3.0 second clip, within 2. For example, a pause
        // at 1.5 seconds gives 50.
        Assert.Equal(double.Parse(at.Groups[1].Value, CultureInfo.InvariantCulture) / 3 * 100, Store.Scores[(31, 104)], 2.0);
        // A second star is shown for that score.
        Assert.True(RunUntil(() => Screen.Contains(V + "canvasGroupStars/imgRateStars#2 [image none]")), Screen);

        // Next comes 111, uploaded by kim.
        Assert.True(RunUntil(() => Screen.Contains(V + "videoRawImage [raw v111.mp4")), Screen);
        Assert.True(RunUntil(() => Screen.Contains(V + "visitorImagePanel/visitorName \"kim\"")), Screen);
        Assert.Contains(V + "visitorImagePanel/visitorImageUser [image profile35", Screen);
        // 111 has no score while it plays; it gets one only at its end.
        Assert.False(AnaScored(111));
        // Left to its end, it shows five full stars and scores 100.
        Assert.True(RunUntil(() => Screen.Contains(V + "canvasGroupStars/imgRateStars#5 [image none]\n")), Screen);
        Assert.Equal(100, Store.Scores[(31, 111)]);
        // With both entries done, the panel shows the notice and the reset button, and the
        // crosshair is gone.
        Assert.True(RunUntil(() => Screen.Contains(V + "noMoreVideosGO \"NO MORE VIDEOS\"")), Screen);
        Assert.Contains(V + "goResetPanel/btnResetVote [button]", Screen);
        Assert.DoesNotContain("rectCrosshair", Screen);
    }

    [Fact]
    public void AnEmptyFeedReachesTheVideoPanelWhoseResetForgetsTheScoresAndLoadsAgain()
    {
        // Every entry is scored on the server and 101 is kept as voted, so the feed is empty.
        ScoredAllBut();
        KeptUser("101");
        string screen = SignIn();
        Assert.Contains(V + "noMoreVideosGO \"NO MORE VIDEOS\"", screen);
        Assert.DoesNotContain("VideoPlayerPrefab", screen);

        // Reset clears ana's server scores and the saved vote list, then loads again, so 101
        // plays. IsResetVideo is saved back as false afterwards.
        Do("click " + V + "goResetPanel/btnResetVote");
        Assert.True(RunUntil(() => Screen.Contains(V + "videoRawImage [raw v101.mp4")), Screen);
        Assert.False(Store.Scores.Keys.Any(k => k.User == 31));
        Assert.DoesNotContain("NO MORE VIDEOS", Screen);
        Assert.Contains("\"VideoIDList\":\"\"", File.ReadAllText(UserFile));
        Assert.Contains("\"IsResetVideo\":false", File.ReadAllText(UserFile));
    }

    [Fact]
    public void TheButtonsLeadToTopTenProfileRecordSearchAndTheUploadersProfile()
    {
        // 103 and 109 are left, and 103 is what the video panel returns to after each trip away.
        ScoredAllBut(103, 109);
        SignIn();
        Assert.Contains("Canvas/TOP_UI/btnBack", Do("click " + V + "btnTopTen"));
        Assert.Contains(V + "videoRawImage [raw v103.mp4", Do("click Canvas/TOP_UI/btnBack"));
        Assert.Contains("Canvas/PROFILE_UI/btnEditProfile", Do("click " + V + "btnProfile"));
        Assert.Contains("Canvas/PROFILE_UI/txtUsername \"ana\"", Do("wait 1"));
        Assert.Contains(V + "btnRecord", Do("click Canvas/PROFILE_UI/btnVideo"));
        Assert.Contains("Canvas/RECORD_UI/btnRecord", Do("click " + V + "btnRecord"));
        Assert.Contains(V + "btnRecord", Do("click Canvas/RECORD_UI/btnBack"));
        // The video panel's back button leads to the search screen.
        Assert.Contains("Canvas/SEARCH_UI/inputSearch", Do("click " + V + "btnBack"));
        Assert.Contains(V + "visitorImagePanel/visitorName \"eve\"", Do("click Canvas/SEARCH_UI/btnBack"));
        // The uploader of the clip then playing is eve, and her profile opens without the edit
        // button.
        Do("click " + V + "visitorImagePanel/btnVisitorProfile");
        Assert.Contains("Canvas/PROFILE_UI/txtUsername \"eve\"", Do("wait 1"));
        Assert.DoesNotContain("btnEditProfile", Screen);
    }

    // Logs out through the profile and logs in as another user in the same run.
    static string LogOutAndIn(string name, string password)
    {
        // Logging out goes through the profile and a confirm popup. The screen returned is the one
        // after LoadVideos.
        Do("click " + V + "btnProfile");
        Do("click Canvas/PROFILE_UI/btnLogout");
        Do("click Canvas/Popup/btnConfirm");
        LogIn(name, password);
        return LoadVideos();
    }

    [Fact]
    public void EachFeedInOneRunPlaysFromItsStartWithoutAnotherUsersVotesAndAnEmptyOneShowsNoMoreVideos()
    {
        SignIn();
        // ana shoots 101 and then 102, so 103 is now playing.
        Do("drag " + V + "rectCrosshair 540 960");
        Assert.True(RunUntil(() => Screen.Contains(V + "videoRawImage [raw v102.mp4")), Screen);
        Do("drag " + V + "rectCrosshair 540 960");
        Assert.True(RunUntil(() => Screen.Contains(V + "videoRawImage [raw v103.mp4")), Screen);

        // bob scored 101 and 103 in the seed; ana's votes are not his.
        string screen = LogOutAndIn("bob", "bob123");
        // bob starts at 102. He skips 101 and 103, the ones he scored in the seed, and ana's votes
        // do not affect him.
        Assert.Contains(V + "videoRawImage [raw v102.mp4", screen);
        Assert.Contains(V + "visitorImagePanel/visitorName \"bob\"", screen);

        // Back as ana, the feed resumes at 103 because her two shots counted.
        Assert.Contains(V + "videoRawImage [raw v103.mp4", LogOutAndIn("ana", "ana123"));

        // eve (33) scores every entry, so her feed is empty from the start.
        foreach (var v in Store.Videos.Where(v => v.Type == "E")) Store.Scores[(33, v.Id)] = 50;
        screen = LogOutAndIn("eve", "eve123");
        Assert.Contains(V + "noMoreVideosGO \"NO MORE VIDEOS\"", screen);
        Assert.Contains(V + "goResetPanel/btnResetVote [button]", screen);
        Assert.DoesNotContain("VideoPlayerPrefab", screen);
    }

    [Fact]
    public void ADragWhileAFinishedClipsStarsShowTakesNoShot()
    {
        // Only 104 and 110 are left.
        ScoredAllBut(104, 110);
        SignIn();
        // This waits until 104 has ended and its stars show, and only then drags.
        Assert.True(RunUntil(() => Screen.Contains(V + "canvasGroupStars/imgRateStars")), Screen);
        Do("drag " + V + "rectCrosshair 540 960");
        Assert.True(RunUntil(() => Screen.Contains(V + "videoRawImage [raw v110.mp4")), Screen);
        // 110 reaches 4.x of its 5.0 seconds, so it was not stopped by that drag, and it is still
        // unscored.
        Assert.True(RunUntil(() => Regex.IsMatch(Screen, @"\[video 4\.\d/5\.0s playing")), Screen);
        Assert.False(AnaScored(110));
        Assert.Equal(100, Store.Scores[(31, 104)]);
        // 110 is scored only at its end, with a full 100.
        Assert.True(RunUntil(() => AnaScored(110)), Screen);
        Assert.Equal(100, Store.Scores[(31, 110)]);
    }

    [Fact]
    public void ASecondShotDuringTheRatingIsNotTaken()
    {
        SignIn();
        Do("drag " + V + "rectCrosshair 540 960");
        // The second drag lands while the rating stars show and is ignored.
        Do("drag " + V + "rectCrosshair 540 960");
        Assert.True(RunUntil(() => Screen.Contains(V + "videoRawImage [raw v102.mp4")), Screen);
        // After a one-second wait, 102 is at 2.x of its 4.0 seconds and has no score, so the
        // second drag did not shoot it.
        Assert.Matches(V + @"videoPlayerPanel/\S+ \[video 2\.\d/4\.0s playing\]", Do("wait 1"));
        Assert.False(AnaScored(102));
    }

    [Fact]
    public void LeavingWhileTheRatingStarsShowStopsTheRating()
    {
        SignIn();
        Do("drag " + V + "rectCrosshair 540 960");
        // The shot scores 101 right away.
        Assert.True(AnaScored(101));
        Assert.Contains("Canvas/TOP_UI/btnBack", Do("click " + V + "btnTopTen"));
        Do("wait 5");
        // Coming back after five seconds on the top ten finds a clip playing, so the rating left
        // behind did not keep the panel waiting.
        Assert.Matches(V + @"videoPlayerPanel/\S+ \[video [0-9.]+/[0-9.]+s playing\]", Do("click Canvas/TOP_UI/btnBack"));
    }

    [Fact]
    public void AFirstClipThatCannotBePreparedStillEndsTheLoad()
    {
        // The first clip's file is deleted, so it cannot be prepared, yet SignIn still reaches the
        // video panel.
        File.Delete(Store.Full(Store.Videos.Single(v => v.Id == 101).File));
        Assert.Contains(V + "btnTopTen [button]", SignIn());
    }
}

// The start as the README plays it: the splash, start, log in as a seeded user, skip the tutorial,
// and the video panel playing the feed's first clip.
using Xunit;

public class StartTest : AppTest
{
    [Fact]
    public void SplashLeadsThroughLoginToTheVideoPanel()
    {
        Assert.Contains("Canvas/SPLASH_UI/_videoPlayer [video", Start());
        Assert.DoesNotContain("btnStart", Screen);
        Assert.Contains("Canvas/SPLASH_UI/btnStart [button]", Do("wait 3"));
        Assert.Contains("Canvas/LOGIN_UI/btnLogin [button]", Do("click Canvas/SPLASH_UI/btnStart"));
        Do("type Canvas/LOGIN_UI/inputUserName ana");
        Do("type Canvas/LOGIN_UI/inputPassword ana123");
        Assert.Contains("Canvas/LOAD_INFO_UI/tutorialGO/buttonSkip [button]", Do("click Canvas/LOGIN_UI/btnLogin"));
        Do("click Canvas/LOAD_INFO_UI/tutorialGO/buttonSkip");
        string video = Do("wait 1");
        Assert.Matches(@"Canvas/VIDEO_UI/videoPlayerPanel/\S+ \[video [0-9.]+/5\.0s playing\]", video);
        Assert.Contains("Canvas/VIDEO_UI/videoRawImage [raw v101.mp4 720x1280]", video);
        Assert.DoesNotContain("LOGIN_UI", video);
    }
}

// A video's preview page (from the own profile grid and from the single top-ten video), its
// comments, and deleting one's own video, played through the main scene as ana (31).
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Opens a video's preview either from user 31's own grid or from the top-ten single video, then
/// checks playback, the comment list, posting and deleting.
/// </summary>
public class PreviewCommentsTests : AppTest
{
    const string P = "Canvas/VIDEO_PREVIEW_UI/";
    /// <summary>
    /// Grid cells are named alike: the first has no suffix, then "#2" and "#3".
    /// </summary>
    const string Grid = "Canvas/PROFILE_UI/rectVideoContent/ProfileVideoPrefab(Clone)";

    // ana's grid, newest first: 113 (draft), 107, 101.
    static string OpenOwnVideo(string cell)
    {
        SignIn();
        Do("click Canvas/VIDEO_UI/btnProfile");
        // Waiting for the third cell makes sure the whole grid has loaded before clicking.
        Assert.True(RunUntil(() => Shows(Grid + "#3/btnVideo")), Screen);
        return Do("click " + Grid + cell + "/btnVideo");
    }

    [Fact]
    public void PreviewFromTheGridPlaysThePooledPlayerTogglesAndGoesBack()
    {
        string s = OpenOwnVideo("#3");
        // A grid video plays in a pooled player instance named under videoPlayer; cell "#3" is 5 s
        // long.
        Assert.Matches(@"VIDEO_PREVIEW_UI/videoPlayer/ProfileVideoPlayerPrefab\(Clone\)#3 \[video [0-9.]+/5\.0s playing\]", s);
        Assert.Contains(P + "rawImageVideo [raw v101.mp4", s);
        // Delete is offered because the video belongs to the viewer.
        Assert.Contains(P + "btnDelete [button]", s);
        Assert.Contains(P + "rectCommentContent/CommentItemPrefab(Clone)/imgProfile [image profile32.png", s);
        Assert.Contains("CommentItemPrefab(Clone)/txtName \"bob\"", s);
        Assert.Contains("CommentItemPrefab(Clone)#2/txtComment \"great shot\"", s);

        // Pause and Play swap which button shows.
        s = Do("click " + P + "btnPause");
        Assert.Contains("s paused]", s);
        Assert.Contains(P + "btnPlay [button]", s);
        Assert.DoesNotContain("btnPause", s);
        s = Do("click " + P + "btnPlay");
        Assert.Contains("s playing]", s);
        Assert.DoesNotContain("btnPlay", s);
        // Four more seconds reach the end; the player stops at 5.0/5.0 paused and shows Play
        // again.
        s = Do("wait 4");
        Assert.Contains("[video 5.0/5.0s paused]", s);
        Assert.Contains(P + "btnPlay [button]", s);

        s = Do("click " + P + "btnBack");
        Assert.False(Shows("Canvas/VIDEO_PREVIEW_UI"), s);
        Assert.True(RunUntil(() => Shows(Grid + "#3/btnVideo")), Screen);
    }

    [Fact]
    public void PreviewFromTheTopTenPlaysTheViewsPlayerWithoutDeleteForAnotherUsersVideo()
    {
        SignIn();
        Do("click Canvas/VIDEO_UI/btnTopTen");
        Assert.True(RunUntil(() => Shows("Canvas/TOP_UI/rectContent/TopPrefab(Clone)/btnTopTen")), Screen);
        // The top video belongs to another user, so no Delete button appears, and it plays in
        // videoPlayer itself rather than in a pooled child.
        Do("click Canvas/TOP_UI/rectContent/TopPrefab(Clone)/btnTopTen"); // eve's 103, the best
        Assert.True(RunUntil(() => Shows("Canvas/SINGLE_VIDEO_UI/btnComment")), Screen);
        string s = Do("click Canvas/SINGLE_VIDEO_UI/btnComment");
        Assert.Matches(@"VIDEO_PREVIEW_UI/videoPlayer \[video [0-9.]+/6\.0s playing\]", s);
        Assert.Contains(P + "rawImageVideo [raw v103.mp4", s);
        Assert.DoesNotContain("btnDelete", s);
        Assert.Contains("CommentItemPrefab(Clone)/txtComment \"wow\"", s);

        // The assignment inside the assert keeps the screen text for the next check.
        Assert.Contains(P + "videoPlayer [video", s = Do("click " + P + "btnPause"));
        Assert.Contains("s paused]", s);
        Assert.Contains("s playing]", Do("click " + P + "btnPlay"));
        s = Do("wait 5");
        Assert.Contains(P + "videoPlayer [video 6.0/6.0s paused]", s);
        Assert.Contains(P + "btnPlay [button]", s);

        Do("click " + P + "btnBack");
        Assert.True(RunUntil(() => Shows("Canvas/SINGLE_VIDEO_UI/btnComment")), Screen);
        Assert.False(Shows("Canvas/VIDEO_PREVIEW_UI"));
    }

    [Fact]
    public void CommentIsPostedAndListedAndTheListShrinksAndComesBack()
    {
        OpenOwnVideo("#3");
        var panel = EngineHost.Find(P + "rectCommentListPanel").GetComponent<RectTransform>();
        // The comment list's top offset is 600 when open. Closing it drops it to 0, and typing in
        // the input reopens it.
        Assert.Equal(600f, panel.offsetMax.y);
        Do("click " + P + "btnCloseComment");
        Assert.Equal(0f, panel.offsetMax.y);
        Do("type " + P + "inputComment hello there");
        Assert.Equal(600f, panel.offsetMax.y);

        string s = Do("click " + P + "btnSend");
        // The post reaches the store and is added as a third item with the poster's picture and
        // name, and the input is cleared.
        Assert.Contains(Store.Comments, c => c.Video == 101 && c.User == 31 && c.Text == "hello there");
        Assert.Contains("CommentItemPrefab(Clone)#3/imgProfile [image profile31.png", s);
        Assert.Contains("CommentItemPrefab(Clone)#3/txtName \"ana\"", s);
        Assert.Contains("CommentItemPrefab(Clone)#3/txtComment \"hello there\"", s);
        Assert.Contains(P + "inputComment [input \"\"]", s);

        // 107 has no comments: the reply "0" lists none, and the earlier list is gone.
        Do("click " + P + "btnBack");
        Assert.True(RunUntil(() => Shows(Grid + "#2/btnVideo")), Screen);
        s = Do("click " + Grid + "#2/btnVideo");
        Assert.Contains(P + "rawImageVideo [raw v107.mp4", s);
        // The new video has no comments, and none of the earlier video's items are left on screen.
        Assert.DoesNotContain("CommentItemPrefab", s);
    }

    [Fact]
    public void DeletingOwnVideoAsksDeletesGoesBackAndReloads()
    {
        OpenOwnVideo("#2");
        // Delete first asks, then shows a success popup once the store no longer holds the video.
        string s = Do("click " + P + "btnDelete");
        Assert.Contains("Canvas/Popup/txtTitle \"DELETE VIDEO\"", s);
        s = Do("click Canvas/Popup/btnConfirm");
        Assert.DoesNotContain(Store.Videos, v => v.Id == 107);
        Assert.Contains("Canvas/Popup/txtTitle \"SUCCESS\"", s);
        Assert.Contains("\"The video has been deleted.\"", s);

        // Confirming the success popup returns to a reloaded grid of two cells without the deleted
        // thumbnail.
        Do("click Canvas/Popup/btnConfirm");
        Assert.True(RunUntil(() => Shows(Grid + "#2/btnVideo")), Screen);
        Assert.DoesNotContain("t107", Screen);
        Assert.False(Shows(Grid + "#3"));
        // The profile's video button passes through the loading panel before the video panel.
        Do("click Canvas/PROFILE_UI/btnVideo");
        Assert.True(RunUntil(() => Shows("Canvas/LOAD_INFO_UI")), Screen);
        Assert.True(RunUntil(() => Shows("Canvas/VIDEO_UI/btnProfile")), Screen);
    }

    [Fact]
    public void NoKeepsTheVideoAndAFailedDeleteShowsTheErrorAndAFailedPostKeepsTheText()
    {
        OpenOwnVideo("#2");
        Do("click " + P + "btnDelete");
        // Cancel leaves the video in the store and the preview open.
        string s = Do("click Canvas/Popup/btnCancel");
        Assert.Contains(Store.Videos, v => v.Id == 107);
        Assert.Contains(P + "btnDelete [button]", s);

        Do("click " + P + "btnDelete");
        // The video is removed behind the app's back, so the confirmed delete shows the error
        // popup. Confirming that popup returns to the same preview.
        Store.Videos.RemoveAll(v => v.Id == 107); // gone meanwhile: the server answers 404
        s = Do("click Canvas/Popup/btnConfirm");
        Assert.Contains("Canvas/Popup/txtTitle \"ERROR\"", s);
        Assert.Contains("\"The video could not be deleted.\"", s);
        s = Do("click Canvas/Popup/btnConfirm");
        Assert.Contains(P + "rawImageVideo [raw v107.mp4", s);
        Assert.DoesNotContain("Canvas/Popup/", s);

        // A post the server refuses (not "Done") keeps the text and adds nothing.
        Do("type " + P + "inputComment still here");
        // The post fails for the removed video, so the text stays in the input and no comment is
        // stored.
        s = Do("click " + P + "btnSend");
        Assert.Contains(P + "inputComment [input \"still here\"]", s);
        Assert.DoesNotContain(Store.Comments, c => c.Video == 107);
    }
}

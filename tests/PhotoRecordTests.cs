// Taking or picking a photo and uploading it, recording a clip and uploading it as an entry or a
// draft, in the main scene (camera, microphone, recorder and gallery are the stand-ins of stubs/).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the main scene's canvas panels as user 31: the edit-profile photo buttons, the recorder,
/// and the upload panel that slides up after recording.
/// </summary>
public class PhotoRecordTests : AppTest
{
    /// <summary>
    /// Path prefixes; the upload view sits under the record panel.
    /// </summary>
    const string Photo = "Canvas/PHOTO_UI/", Record = "Canvas/RECORD_UI/", Upload = Record + "uploadVideoView/";

    /// <summary>
    /// Reads user 31 from the store on each access. Single throws once the user is removed, so this
    /// is not used after that.
    /// </summary>
    static VideoContestServer.User Ana => Store.Users.Single(u => u.Id == 31);

    /// <summary>
    /// The upload panel's bottom offset: 1920 while hidden below, 0 once slid in.
    /// </summary>
    static float PanelOffset => EngineHost.Find(Upload + "rectUploadPanel").GetComponent<RectTransform>().offsetMin.y;

    /// <summary>
    /// Opens the photo panel through edit profile and waits until the camera texture is live.
    /// </summary>
    static void OpenPhoto(string button)
    {
        Do("click Canvas/PROFILE_UI/btnEditProfile");
        Do("click Canvas/PROFILE_UI/editProfileView/" + button);
        Assert.True(RunUntil(() => Screen.Contains(Photo + "rawPhotoImage [raw texture 640x480]")), Screen);
    }

    /// <summary>
    /// Waits for the confirmation popup that the shot raises.
    /// </summary>
    static void TakePhoto()
    {
        Do("click " + Photo + "btnTakePhoto");
        Assert.True(RunUntil(() => Screen.Contains("Canvas/Popup/txtTitle \"UPLOAD PHOTO\"")), Screen);
    }

    static void OpenProfile()
    {
        SignIn();
        Do("click Canvas/VIDEO_UI/btnProfile");
        Assert.True(RunUntil(() => Shows("Canvas/PROFILE_UI/btnEditProfile")), Screen);
    }

    [Fact]
    public void TakenPhotoUploadsAsTheProfilePicture()
    {
        OpenProfile();
        OpenPhoto("btnChangeProfile");
        // Both URLs are noted so that after the upload only the targeted one is seen to change.
        string picture = Ana.Picture, background = Ana.Background;
        TakePhoto();
        // The shot is written to the gallery file before the user confirms.
        Assert.True(File.Exists(data + "/NGallery/ImgProfile.png"));
        Do("click Canvas/Popup/btnConfirm");
        Assert.True(RunUntil(() => Screen.Contains("\"UPLOAD SUCCESSFUL\"")), Screen);
        Assert.True(RunUntil(() => Screen.Contains("Canvas/PROFILE_UI/imgUserProfilePic [image anaProfile 1080x1920]")), Screen);
        Assert.True(RunUntil(() => !Shows("Canvas/PHOTO_UI")), Screen);
        Assert.NotEqual(picture, Ana.Picture);
        Assert.Equal(background, Ana.Background);
        // The new picture path is also written to the cached user file.
        Assert.Contains("/31/images/profile/profile.jpg", File.ReadAllText(data + "/UserData/31.json"));

        // A photo file gone before the upload fails it, and the panel is left as after a refusal.
        OpenPhoto("btnChangeProfile");
        TakePhoto();
        // The file is deleted before confirming. The result is the failure popup, the photo panel
        // closed, and no loader left on.
        File.Delete(data + "/NGallery/ImgProfile.png");
        Do("wait 1");
        Do("click Canvas/Popup/btnConfirm");
        Assert.True(RunUntil(() => Screen.Contains("\"UPLOAD FAILED\"") && !Shows("Canvas/PHOTO_UI")), Screen);
        Assert.False(Shows("Canvas/LoaderUI"));
    }

    // Back, an empty gallery, a cancelled photo, then the newest gallery picture as the background.
    [Fact]
    public void GalleryPictureUploadsAsTheBackground()
    {
        OpenProfile();
        OpenPhoto("btnChangeBG");
        Do("click " + Photo + "btnBack");
        Assert.True(RunUntil(() => Shows("Canvas/PROFILE_UI/btnEditProfile") && !Shows("Canvas/PHOTO_UI")), Screen);
        OpenPhoto("btnChangeBG");
        string picture = Ana.Picture, background = Ana.Background;
        // An empty gallery starts no upload.
        Assert.DoesNotContain("Uploading", Do("click " + Photo + "btnGallery"));
        TakePhoto();
        // Cancel closes the popup, the camera stays live, and no upload takes place.
        Assert.DoesNotContain("Popup", Do("click Canvas/Popup/btnCancel"));
        Assert.Contains(Photo + "rawPhotoImage [raw texture 640x480]", Do("wait 2"));
        Assert.Equal(background, Ana.Background);
        // The gallery now holds the shot taken above, and choosing it from the background button
        // changes only the background.
        Do("click " + Photo + "btnGallery");
        Assert.True(RunUntil(() => Screen.Contains("Canvas/PROFILE_UI/imgUserBackground [image anaBackground 1080x1920]")), Screen);
        Assert.NotEqual(background, Ana.Background);
        Assert.Equal(picture, Ana.Picture);
    }

    // Back pressed in the countdown and while recording is refused, as is a stop before 30 s; at
    // 60 s the recording stops by itself and the upload panel slides in.
    [Fact]
    public void RecordingCountsDownAndStopsAtTheLimit()
    {
        SignIn();
        Do("click Canvas/VIDEO_UI/btnRecord");
        Assert.True(RunUntil(() => Screen.Contains(Record + "rawImgPreview [raw texture 640x480]")), Screen);
        Assert.Equal(1920, PanelOffset);
        // Recording starts with a countdown from "2", which reaches "0" a second later.
        Assert.Contains(Record + "txtCountDown \"2\"", Do("click " + Record + "btnRecord"));
        Assert.Contains(Record + "txtCountDown \"0\"", Do("wait 1"));
        // Back in the countdown is refused and the fill is still 0.0. Ten seconds later stop and
        // Back are refused too, and the fill reads about 0.2.
        Assert.Contains(Record + "imgRecordFill [image none fill 0.0", Do("click " + Record + "btnBack"));
        Do("wait 10");
        Do("click " + Record + "btnRecord");
        Assert.Contains(Record + "imgRecordFill [image none fill 0.2", Do("click " + Record + "btnBack"));
        // path_video is set only when the recording ends, which here happens at the 60 s limit; up
        // to 60 s of run time is allowed.
        Assert.True(RunUntil(() => PlayerPrefs.HasKey("path_video"), 60), Screen);
        string path = PlayerPrefs.GetString("path_video");
        Assert.EndsWith(AppConstants.VIDEO_VERSION + ".mp4", path);
        byte[] file = File.ReadAllBytes(path);
        // The last eight bytes are two 4-byte fields, frames then samples, and each must be
        // nonzero. The ranges are C# index-from-end slices.
        Assert.True(file[^8..^4].Any(b => b != 0) && file[^4..].Any(b => b != 0)); // frames and samples
        // The player shows a clip just under 60 s, paused, and the panel has slid in.
        Assert.Matches(Upload + @"videoPlayer \[video 0\.0/59\.\ds paused\]", Do("wait 1"));
        Assert.Equal(0, PanelOffset);
    }

    [Fact]
    public void RecordedClipUploadsAsEntryAndDraft()
    {
        SignIn();
        Do("click Canvas/VIDEO_UI/btnRecord");
        Do("click " + Record + "btnRecord");
        Do("wait 33");
        // After 33 s a stop is accepted, giving a clip in the thirties of seconds.
        Assert.Matches(Upload + @"videoPlayer \[video 0\.0/3\d\.\ds paused\]", Do("click " + Record + "btnRecord"));
        Assert.True(Shows(Upload + "btnPlay") && !Shows(Upload + "btnPause"));
        Assert.Contains("s playing]", Do("click " + Upload + "btnPlay"));
        Assert.Contains("s paused]", Do("click " + Upload + "btnPause"));
        Do("click " + Upload + "btnPlay");
        // Played to its end, the clip brings back Play within 40 s and hides Pause.
        Assert.True(RunUntil(() => Shows(Upload + "btnPlay"), 40), Screen);
        Assert.False(Shows(Upload + "btnPause"));

        Do("click " + Upload + "btnUpload");
        Assert.True(RunUntil(() => Screen.Contains("\"UPLOAD SUCCESSFUL\"")), Screen);
        Do("wait 3");
        Do("click " + Upload + "btnSave");
        Assert.True(RunUntil(() => Screen.Contains("\"UPLOAD SUCCESSFUL\"")), Screen);
        // Upload then save add two new videos, an entry "E" and a draft "D", in that order.
        Assert.Equal(new[] { "E", "D" }, Store.Videos.Where(v => v.Owner == 31 && v.Id > 114).Select(v => v.Type));
        Assert.Contains("recording_0" + AppConstants.VIDEO_VERSION, Store.Videos.Last().File);

        // With the user gone from the store, the failure popup shows and no video is added, so the
        // highest id stays 116.
        Store.Users.Remove(Ana); // the server answers without "se guardo"
        Do("click " + Upload + "btnUpload");
        Assert.True(RunUntil(() => Screen.Contains("\"UPLOAD FAILED\"")), Screen);
        Assert.Equal(116, Store.Videos.Max(v => v.Id));
        // With the file deleted, only the loader's closing is checked.
        File.Delete(PlayerPrefs.GetString("path_video")); // a clip gone fails the upload too
        Do("click " + Upload + "btnUpload");
        Assert.True(RunUntil(() => !Shows("Canvas/LoaderUI")), Screen);

        Do("click " + Upload + "btnBackUpload");
        // Leaving the upload view hides the panel again, and a new recording can start with its
        // countdown.
        Assert.Equal(1920, PanelOffset);
        Assert.Contains(Record + "txtCountDown \"2\"", Do("click " + Record + "btnRecord"));
    }
}

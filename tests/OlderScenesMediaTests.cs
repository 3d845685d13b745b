// The older scenes of pictures, uploads, the video overlay, scene loading and effects.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OlderScenesMediaTests : OlderSceneTest
{
    /// <summary>
    /// Path prefix of the gallery object's children in the screen text; the checks below add a
    /// child name and what that child shows.
    /// </summary>
    const string Gallery = "ScriptGallery/ScriptGallery/";

    /// <summary>
    /// User_Picture picks what the upload replaces: 1 sets bob's Picture and 0 sets his Background,
    /// both stored as {kind}/{kind}32_1.jpg under his id, for example
    /// 32/images/profile/profile32_1.jpg; the expected message starts with a space.
    /// </summary>
    [Theory]
    [InlineData(1, "profile", " Your Profile Image Updated Successfully")]
    [InlineData(0, "background", " Your Background Image Updated Successfully")]
    public void GalleryPictureIsUploadedAndTheProfileLoads(int picture, string kind, string message)
    {
        // Gives the gallery one picture to upload: the streaming-assets PNG, copied as a.png into
        // NGallery under this test's APP_DATA folder.
        Directory.CreateDirectory(Path.Combine(data, "NGallery"));
        File.Copy(Path.Combine(Application.streamingAssetsPath, "myDownloadedFile.png"), Path.Combine(data, "NGallery", "a.png"));
        Keep("User_ID", 32, "User_Name", "bob", "User_Picture", picture);
        // Started on its own, the scene already shows the webcam as a 640x480 raw texture.
        Assert.Contains(Gallery + "webcam [raw texture 640x480]", Start("ScriptGallery"));
        Assert.Contains(Gallery + "upload_text \"" + message + "\"", Do("call ScriptGallery/ScriptGallery uploadPicture"));
        var bob = Store.Users.Find(u => u.Id == 32);
        Assert.Equal($"32/images/{kind}/{kind}32_1.jpg", picture == 1 ? bob.Picture : bob.Background);
        // Scene is read after a zero-second wait; a successful upload ends in the Profile scene.
        Do("wait 0");
        Assert.Equal("Profile", Scene);
    }

    [Fact]
    public void GalleryPlaysTakesAndPicksPicturesAndGoesBack()
    {
        // Back_Route is where Escape leads at the end of the test, here TopTen.
        Keep("User_ID", 32, "User_Name", "bob", "User_Picture", 1, "Back_Route", "TopTen");
        Start("ScriptGallery");
        Assert.Contains(Gallery + "VideoWait [video 1.0/3.0s playing]", Do("call ScriptGallery/ScriptGallery Play"));
        Do("call ScriptGallery/ScriptGallery takePicture");
        // The upload reads the picture from the phone's DCIM folder, which isn't here: an error, no loader.
        string screen = Do("wait 0");
        Assert.Contains(Gallery + "upload_text \"Existio un error", screen);
        Assert.DoesNotContain("RawVideo", screen);
        // takePicture still saves My img.png into NGallery, but the upload failed, so the stored
        // profile picture stays profile32.png.
        Assert.True(File.Exists(Path.Combine(data, "NGallery", "My img.png")));
        Assert.Equal("32/images/profile/profile32.png", Store.Users.Find(u => u.Id == 32).Picture);
        screen = Offline(() => Do("call ScriptGallery/ScriptGallery PickImage2")); // an upload that fails leaves no loader either
        Assert.Contains(Gallery + "upload_text \"Existio un error", screen);
        Assert.DoesNotContain("RawVideo", screen);
        // Online, the same pick succeeds, and the stored profile.jpg must equal bob.jpg from the
        // data path byte for byte.
        Do("call ScriptGallery/ScriptGallery PickImage2");
        Assert.Equal(File.ReadAllBytes(Path.Combine(Application.dataPath, "bob.jpg")), File.ReadAllBytes(Store.Full("32/images/profile/profile.jpg")));

        // The gallery is started again before Escape, so a newly loaded gallery handles the key
        // and follows Back_Route.
        Start("ScriptGallery");
        Do("key Escape");
        Assert.Equal("TopTen", Scene);
    }

    /// <summary>
    /// The method decides the stored type: UploadDraft gives D and UploadEvent gives E.
    /// </summary>
    [Theory]
    [InlineData("UploadDraft", "D")]
    [InlineData("UploadEvent", "E")]
    public void RecordedClipIsUploadedWithItsType(string method, string type)
    {
        // Three bytes are enough, because the clip's content is not checked and only its file name
        // reaches the stored path 33/videos/clip.mp4.
        string clip = Path.Combine(data, "clip.mp4");
        File.WriteAllBytes(clip, new byte[] { 1, 2, 3 });
        Keep("User_ID", 33, "path_video", clip);
        Start("UploadServerScript");
        EngineHost.Find("UploadServerScript/UploadServerScript").SendMessage(method);
        // Uploading shows at once; two seconds later Uploading2 reads Video uploaded, and after
        // one more second no Uploading element is left.
        Assert.True(Shows("UploadServerScript/UploadServerScript/Uploading"));
        Assert.Contains("UploadServerScript/UploadServerScript/Uploading2 \"Video uploaded\"", Do("wait 2"));
        Assert.DoesNotContain("Uploading", Do("wait 1"));
        var v = Store.Videos.Last();
        Assert.Equal((33, type, "33/videos/clip.mp4"), (v.Owner, v.Type, v.File));
    }

    [Fact]
    public void ClipThatFailsToUploadGivesTheButtonsBack()
    {
        const string s = "UploadServerScript/UploadServerScript";
        string clip = Path.Combine(data, "clip.mp4");
        // The count is taken before both tries, to show that neither failure adds a video.
        int videos = Store.Videos.Count;
        Keep("User_ID", 33, "path_video", clip);
        Start("UploadServerScript");
        Assert.DoesNotContain("Uploading", Do("call " + s + " UploadEvent")); // no clip at the path
        Assert.True(Shows(s + "/buttonsUpload"));
        File.WriteAllBytes(clip, new byte[] { 1, 2, 3 });
        // This is the second failure: the clip now exists but the server cannot be reached, and
        // the buttons must come back again.
        string screen = Offline(() => Do("call " + s + " UploadEvent"));
        Assert.DoesNotContain("Uploading", screen);
        Assert.True(Shows(s + "/buttonsUpload"));
        Assert.Equal(videos, Store.Videos.Count);
    }

    [Fact]
    public void VideoOverlayShowsTheUploaderAndItsButtons()
    {
        const string overlay = "UserVideoBehaviour/UserVideoBehaviour/";
        // The overlay's inputs are video 103 by user 33 with 15 votes, plus picture_pa, which the
        // comments button later hands on as Video_Thumbnail.
        Keep("userid_pass", "33", "videoid_pass", "103", "picture_pass", H + "33/images/profile/profile33.png", "votes", "15", "picture_pa", H + "33/videos/t103.png");
        Assert.Contains(overlay + "UserProfile [image none]", Start("UserVideoBehaviour"));
        Assert.Contains(overlay + "UserProfile [image profile33.png", Do("call UserVideoBehaviour/UserVideoBehaviour AppersEvents"));
        // The buttons are not shown in the same frame as AppersEvents; they appear after a wait of
        // zero seconds.
        Assert.DoesNotContain("[button]", Screen);
        Assert.Contains(overlay + "comment \"Comments\" [button]", Do("wait 0"));
        // The buttons last about three seconds: the profile button is still there after waiting 3,
        // and the next wait hides them all.
        Do("wait 3");
        Assert.Contains(overlay + "profile \"Profile\" [button]", Screen);
        Assert.DoesNotContain("[button]", Do("wait 0"));
        // When shown again, the profile button opens ProfileVisitor with Profile_Visitor set to
        // the uploader's id.
        Do("call UserVideoBehaviour/UserVideoBehaviour AppersEvents");
        Do("wait 0");
        Do("click " + overlay + "profile");
        Assert.Equal(("ProfileVisitor", "33"), (Scene, Pref("Profile_Visitor")));

        // After a fresh start, CommentsByButton goes to VideoCommentsPreview carrying the video
        // id, votes and thumbnail, with NewUIExample as the way back.
        Start("UserVideoBehaviour");
        Do("call UserVideoBehaviour/UserVideoBehaviour CommentsByButton");
        Assert.Equal(("VideoCommentsPreview", "103", "15", H + "33/videos/t103.png", "NewUIExample"),
            (Scene, Pref("Video_Id"), Pref("Votes"), Pref("Video_Thumbnail"), Pref("Back_Route")));
    }

    [Fact]
    public void VideoButtonShowsItsVideoAndHandsItOn()
    {
        Keep("User_Name", "eve");
        Start("videoprofilebutton");
        // Setup gets the id 108, the thumbnail URL, the letter E, 7 votes, the video URL, 0, 1 and
        // the list's path; the frame image follows the letter (frameE), and the picture is named
        // after the thumbnail file.
        string screen = Do("call videoprofilebutton/videoprofilebutton Setup 108 " + H + "32/videos/t108.png E 7 "
            + H + "32/videos/v108.mp4 0 1 videoprofilebutton/VideoPreviewScrollList");
        Assert.Contains("videoprofilebutton/videoprofilebutton/VideoFrame [image frameE", screen);
        Assert.Contains("videoprofilebutton/videoprofilebutton/VideoFrame/VideoImage [image videoimaget108.png", screen);
        Assert.Contains("videoprofilebutton/videoprofilebutton/votos \"7 votes\"", screen);
        // The thumbnail is also saved on disk, in a folder named after User_Name, here eve's
        // profile.
        Assert.True(File.Exists(Path.Combine(data, "eve's profile", "videoimaget108.png")));
        // Clicking hands on the video URL as Video_Preview and sets Profile as the way back.
        Do("click videoprofilebutton/videoprofilebutton");
        Assert.Equal(("VideoCommentsPreview", "108", "7", H + "32/videos/v108.mp4", "Profile"),
            (Scene, Pref("Video_Id"), Pref("Votes"), Pref("Video_Preview"), Pref("Back_Route")));

        // Rebuilt with another video in the same place, the button shows that video's picture.
        File.Copy(Path.Combine(Application.dataPath, "bob.jpg"), Store.Full("32/videos/t102.png"), true);
        Start("videoprofilebutton");
        // The 64x64 size matches the bob.jpg copied in above, which tells this picture apart from
        // the one shown for 108.
        Assert.Contains("VideoImage [image videoimaget102.png 64x64]", Do("call videoprofilebutton/videoprofilebutton Setup 102 " + H
            + "32/videos/t102.png E 9 " + H + "32/videos/v102.mp4 0 1 videoprofilebutton/VideoPreviewScrollList"));
    }

    [Fact]
    public void ImageLoaderShowsTheStreamingPictureAndMicrophoneScenesAskPermissions()
    {
        // ImageLoader shows the streaming-assets PNG as soon as it starts.
        Assert.Contains("ImageLoader/ImageLoader/UsrImage [image myDownloadedFile.png", Start("ImageLoader"));
        const string mic = "Permission asked: android.permission.RECORD_AUDIO";
        Assert.Contains(mic, Printed(() => Start("MicrophoneCall")));
        // Started again with the same APP_DATA, MicrophoneCall does not ask for the microphone a
        // second time.
        Assert.DoesNotContain(mic, Printed(() => Start("MicrophoneCall")));
        // A new APP_DATA folder under data, so no earlier permission is remembered: MicrophoneTest
        // asks only for the webcam on its first start and for the microphone on its second.
        Environment.SetEnvironmentVariable("APP_DATA", Path.Combine(data, "device2"));
        string first = Printed(() => Start("MicrophoneTest"));
        Assert.Contains("Authorization asked: WebCam", first);
        Assert.DoesNotContain(mic, first);
        Assert.Contains(mic, Printed(() => Start("MicrophoneTest")));
    }

    [Fact]
    public void LevelIsLoadedAdditivelyInPlaceOfTheLastOne()
    {
        Start("LoadedSceneManager");
        foreach (string level in new[] { "ImageLoader", "csShowAllEffect" })
        {
            // Levels are chosen by their index in Scenes.BuildList; each load must print called
            // back exactly once and make that level the current scene.
            string printed = Printed(() => Do("call LoadedSceneManager/LoadedSceneManager LoadSceneLevel " + Array.IndexOf(Scenes.BuildList, level)));
            Assert.Equal((level, 1), (Scene, printed.Split('\n').Count(l => l == "called back")));
        }
        // After both loads, the first level's object is gone while the manager, loaded first,
        // stays.
        Assert.Null(EngineHost.Find("ImageLoader/ImageLoader"));
        Assert.NotNull(EngineHost.Find("LoadedSceneManager/LoadedSceneManager"));
    }

    [Fact]
    public void EffectsStepWithTheKeysAndMove()
    {
        Assert.Contains("csShowAllEffect/csShowAllEffect/Text1 \"1:Fire\"", Start("csShowAllEffect"));
        // Fire is placed well to the front, at a z below -5.
        Assert.True(EngineHost.Find("Fire(Clone)").transform.position.z < -5);
        // X steps to the next effect and removes the previous one; Smoke sits at a height of 0.01.
        Assert.Contains("Smoke(Clone) [image Smoke", Do("key X"));
        Assert.Contains("Text1 \"2:Smoke\"", Screen);
        Assert.DoesNotContain("Fire(Clone)", Screen);
        Assert.Equal(0.01f, EngineHost.Find("Smoke(Clone)").transform.position.y);
        // C replays the current effect: the label stays 2:Smoke and only one Smoke instance is
        // left.
        Do("key C");
        Assert.Contains("Text1 \"2:Smoke\"", Screen);
        Assert.Single(Screen.Split('\n'), l => l.StartsWith("Smoke(Clone)"));
        // Z steps back to Fire and removes Smoke.
        Assert.Contains("Fire(Clone) [image Fire", Do("key Z"));
        Assert.Contains("Text1 \"1:Fire\"", Screen);
        Assert.DoesNotContain("Smoke(Clone)", Screen);
        // Z from the first effect wraps round to the last, number 100, and X from there comes back
        // to 1:Fire.
        Assert.Contains("Effect100(Clone) [image Effect100", Do("key Z"));
        Assert.Contains("Text1 \"100:Effect100\"", Screen);
        Assert.Contains("Text1 \"1:Fire\"", Do("key X"));
    }
}

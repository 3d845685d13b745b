// The host's scene list: what SceneManager builds for each scene name. Scenes are not written
// as files here; each builder makes the objects that scene would hold.
using UnityEngine;

public static class Scenes
{
    public const string Main = "NewUIExample";

    /// <summary>
    /// The build list (a scene's build index is its position). The last six are loaded by the
    /// code but hold no script of src/, so they load empty.
    /// </summary>
    public static readonly string[] BuildList =
    {
        "VideoIntro", "IntroApp", "LoadInfoPlayer", Main, "Profile", "ProfileVisitor",
        "MenuFollowerAndFollowing", "TopTen", "SearchFriends", "TryScript", "LoadInfo",
        "ScriptGallery", "UploadServerScript", "UserVideoBehaviour", "videoprofilebutton",
        "ImageLoader", "MicrophoneCall", "MicrophoneTest", "LoadedSceneManager", "csShowAllEffect",
        "AugmentedMenu", "EventVideos", "PreviewVideo", "Settings", "ShootSingleVideo", "VideoCommentsPreview"
    };

    public static void Build(string name)
    {
        if (name == Main)
            MainScene.Build();
        else
            OlderScenes.Build(name);
    }
}

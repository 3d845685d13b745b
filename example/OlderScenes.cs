// The host's builders of the older per-scene scripts' scenes. Each scene is one root named after it,
// built inactive and activated last, so Awake runs after the wiring. A field left null gets a child
// named after it from the engine stand-in, so only what the code needs is set here: array sizes,
// cross-references, pool prefabs (inactive), the components the code takes with GetComponent, clips.
// A scene that no script of src/ belongs to loads empty.
using System;
using System.Linq;
using ImageCropperNamespace;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class OlderScenes
{
    /// <summary>
    /// Looks up the builder for the scene name. A name with no entry maps to null, and no root
    /// object is created at all, so that scene stays empty.
    /// </summary>
    public static void Build(string name)
    {
        Action<Transform> build = name switch
        {
            "VideoIntro" => r => { var s = Script<PreLoadingScreen>(r); s.player = Player(s, "player", "intro"); },
            "TryScript" => r => { var s = Script<TryScript>(r); s.player = Player(s, "player", "intro"); },
            "IntroApp" => r => { var s = Script<Login>(r); s.error = Label(s, "error", "Incorrect username or password!").gameObject; },
            "LoadInfoPlayer" => r => Script<LoadingInfoPlayer>(r),
            "LoadInfo" => r => Script<LoadInfo>(r),
            "Profile" => Profile,
            "ProfileVisitor" => r =>
            {
                // The follow button calls addFollow on this script when clicked. The button and
                // the "Following" label both start inactive because Label builds its objects
                // inactive by default.
                var s = Script<ProfileVisitorManager>(r);
                s.banner = Add<Image>(s, "banner").gameObject;
                Button follow = Btn(s, "followBtn", "Follow");
                follow.onClick.AddListener(s.addFollow);
                s.followBtn = follow.gameObject;
                s.followingText = Label(s, "followingText", "Following").gameObject;
            },
            "MenuFollowerAndFollowing" => r =>
            {
                var s = Script<FollowScrollList>(r);
                // The pooled row is not needed here, so it is discarded.
                s.buttonObjectPool = Pool<FollowerButtonScript>(s, out _);
                s.follow = Label(s, "noFollowing", "");
                s.follower = Label(s, "noFollowers", "");
                // noFll collects four objects: the two empty labels above and the two titles. All
                // four start inactive.
                s.noFll = new[] { s.follow.gameObject, s.follower.gameObject,
                    Label(s, "followersTitle", "Followers").gameObject, Label(s, "followingTitle", "Following").gameObject };
            },
            "TopTen" => r => { var s = Script<TopTenScrollList>(r); s.buttonObjectPool = Pool<TopTenButtonScript>(s, out _); },
            "SearchFriends" => r =>
            {
                var s = Script<UserScrollList>(r);
                // The row is kept so its follow button and following label can be built on the
                // pool's prefab itself. Every row taken from the pool then already carries them.
                s.buttonObjectPool = Pool(s, out UserButtonScript row);
                s.textoResultado = Label(s, "textoResultado", "No users found").gameObject;
                row.usrFllw = Btn(row, "followObj", "Follow");
                row.followObj = row.usrFllw.gameObject;
                row.followingText = Label(row, "followingText", "Following");
            },
            "ScriptGallery" => r =>
            {
                var s = Script<ScriptGallery>(r);
                s.webcam = Add<RawImage>(s, "webcam");
                // The AspectRatioFitter sits on the webcam's own object, next to its RawImage.
                s.fit = s.webcam.gameObject.AddComponent<AspectRatioFitter>();
                s.VideoWait = Player(s, "VideoWait", "wait");
                // RawVideo starts inactive. Messtext is built with active true, so it shows as
                // soon as RawVideo is turned on, while rawimage follows its parent.
                s.RawVideo = Child(s, "RawVideo", false);
                s.rawimage = Add<RawImage>(s.RawVideo.transform, "rawimage");
                s.Messtext = Label(s.RawVideo.transform, "Messtext", "Uploading your picture...", true).gameObject;
            },
            "UploadServerScript" => r =>
            {
                var s = Script<UploadServerScript>(r);
                s.Uploading = Label(s, "Uploading", "Uploading...").gameObject;
                s.Uploading2 = Label(s, "Uploading2", "Video uploaded").gameObject;
            },
            "UserVideoBehaviour" => r =>
            {
                var s = Script<UserVideoBehaviour>(r);
                s.profile = Btn(s, "profile", "Profile").gameObject;
                Button comment = Btn(s, "comment", "Comments");
                comment.onClick.AddListener(s.CommentsByButton);
                s.comment = comment.gameObject;
            },
            "videoprofilebutton" => r =>
            {
                // The scroll list gets its own object under the root, alongside the button
                // script's object.
                Script<VideoPreviewScrollList>(r);
                var s = Script<videoprofilebutton>(r);
                // The button is added to the script's own object, not to a child.
                s.vidProfileBtn = s.gameObject.AddComponent<Button>();
                s.frame = Add<Image>(s, "VideoFrame");
                s.video = Add<Image>(s, "VideoImage");
                s.sprites = Sprites("frameP", "frameE", "frameB", "frameT", "frame");
            },
            "ImageLoader" => r => Script<ImageLoader>(r),
            "MicrophoneCall" => r => Script<MicrophoneCall>(r),
            "MicrophoneTest" => r => Script<MicrophoneTest>(r),
            "LoadedSceneManager" => r => Script<LoadedSceneManager>(r),
            "csShowAllEffect" => r =>
            {
                var s = Script<csShowAllEffect>(r);
                // The keys step through 100 effects (the script's bound): three named, the rest numbered.
                s.EffectNames = new[] { "Fire", "Smoke", "Spark" }.Concat(Enumerable.Range(4, 97).Select(n => "Effect" + n)).ToArray();
                s.Effect2Names = new[] { "Smoke" };
                // The prefabs are active under an inactive holder: they don't run, their clones do.
                GameObject prefabs = Child(r, "Prefabs", false);
                // ConvertAll keeps the order, so Effect[i] is the prefab for EffectNames[i]. Each
                // prefab carries csDestroyEffect and csParticleMove.
                s.Effect = Array.ConvertAll(s.EffectNames, n =>
                {
                    var effect = Add<Image>(prefabs.transform, n);
                    // Sprites returns one sprite per name; this takes the single sprite named
                    // after the effect.
                    effect.sprite = Sprites(n)[0];
                    effect.gameObject.AddComponent<csDestroyEffect>();
                    effect.gameObject.AddComponent<csParticleMove>();
                    return effect.transform;
                });
            },
            _ => null
        };
        if (build == null) return;
        var root = new GameObject(name);
        root.SetActive(false);
        build(root.transform);
        root.SetActive(true);
    }

    /// <summary>
    /// Builds nine preview buttons named Preview1 to Preview9; for example, i = 0 gives "Preview1".
    /// Each button has an Image and an inactive Frame child, and videosPreviews[i] and
    /// videosFrame[i] refer to the same preview. LoadPictureScript and LogoutScript get their own
    /// objects under the root.
    /// </summary>
    static void Profile(Transform r)
    {
        var s = Script<ProfileManager>(r);
        s.banner = Add<Image>(s, "banner").gameObject;
        s.videosPreviews = new GameObject[9];
        s.videosFrame = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            Button preview = Add<Button>(s, "Preview" + (i + 1));
            preview.gameObject.AddComponent<Image>();
            s.videosPreviews[i] = preview.gameObject;
            s.videosFrame[i] = Add<Image>(preview, "Frame", false).gameObject;
        }
        s.sprites = Sprites("frameE", "frameB", "frame");
        Script<LoadPictureScript>(r);
        Script<LogoutScript>(r);
    }

    /// <summary>
    /// The active state is set before parenting. An object made with active false stays inactive
    /// even under an active parent.
    /// </summary>
    static GameObject Child(Component parent, string name, bool active = true)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        g.transform.SetParent(parent.transform);
        return g;
    }

    static T Add<T>(Component parent, string name, bool active = true) where T : Component =>
        Child(parent, name, active).AddComponent<T>();

    // The object carrying a scene's script is named after the script's class.
    static T Script<T>(Component parent) where T : Component => Add<T>(parent, typeof(T).Name);

    /// <summary>
    /// Labels start inactive unless active is passed as true.
    /// </summary>
    static Text Label(Component parent, string name, string text, bool active = false)
    {
        var label = Add<Text>(parent, name, active);
        label.text = text;
        return label;
    }

    /// <summary>
    /// The Button goes on the label's own object, so the button starts inactive too, and its text
    /// is the label's text.
    /// </summary>
    static Button Btn(Component parent, string name, string text) =>
        Label(parent, name, text).gameObject.AddComponent<Button>();

    /// <summary>
    /// Each player gets a new clip whose name is the clip argument.
    /// </summary>
    static VideoPlayer Player(Component parent, string name, string clip)
    {
        var player = Add<VideoPlayer>(parent, name);
        player.clip = new VideoClip(3, 1080, 1920) { name = clip };
        return player;
    }

    /// <summary>
    /// Makes one 4 by 4 sprite per name, in argument order, with its texture named after that name.
    /// </summary>
    static Sprite[] Sprites(params string[] names) => Array.ConvertAll(names, n =>
        Sprite.Create(new Texture2D(4, 4, TextureFormat.RGB24, false) { name = n }, new Rect(0, 0, 4, 4), Vector2.zero));

    // A pool under the script's object whose prefab is an inactive row carrying T.
    static SimpleObjectPool Pool<T>(Component parent, out T row) where T : Component
    {
        // The row is built inactive, so the prefab itself does not run; only the rows taken from
        // the pool do.
        var pool = Add<SimpleObjectPool>(parent, "Pool");
        row = Add<T>(pool, "Row", false);
        pool.prefab = row.gameObject;
        return pool;
    }
}

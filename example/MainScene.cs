// The main scene NewUIExample, as a scene file would hold it: under "Canvas" one panel per
// UIAppState (CanvasGroup at alpha 0, the state's view and controller), then the loader, transition,
// popup and notice overlays; beside it AppManager, PoolManager (with the pooled prefabs),
// AudioManager, Main Camera and UIManager, added last so its Start (the splash) runs after the
// controllers' OnStart. Fields left null get a child at Awake from the engine stand-in; this sets
// the rest: arrays, cross-references and the components the code takes with GetComponent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public static class MainScene
{
    public static void Build()
    {
        GameObject canvas = Obj("Canvas", null);
        canvas.AddComponent<Canvas>();
        var data = new List<UIData>();

        V View<V>(string name) where V : UIBaseView
        {
            GameObject go = Obj(name, canvas.transform);
            go.AddComponent<CanvasGroup>().alpha = 0;
            return go.AddComponent<V>();
        }
        V Panel<V, C>(string name) where V : UIBaseView where C : UIBaseController
        {
            V view = View<V>(name);
            view.gameObject.AddComponent<C>();
            return view;
        }
        V State<V, C>(UIAppState state) where V : UIBaseView where C : UIBaseController
        {
            V view = Panel<V, C>(state.ToString());
            data.Add(new UIData { UIState = state, UIPanel = view.gameObject });
            return view;
        }

        var splash = State<SplasMenuUIView, SplashMenuUIController>(UIAppState.SPLASH_UI);
        Add<VideoPlayer>(splash, "_videoPlayer").clip = new VideoClip(3, 1080, 1920) { name = "splash" };
        // The start text waits unseen until ShowTextAnimation fades it in and out.
        Add<Text>(splash, "txtStart").color = new Color(1, 1, 1, 0);
        var login = State<LoginMenuUIView, LoginMenuUIController>(UIAppState.LOGIN_UI);
        Add<Button>(login, "btnClose", Add<RectTransform>(login, "rectDisclaimerPanel"));
        State<SignUpMenuUIView, SignUpMenuUIController>(UIAppState.SIGNUP_UI);
        var loadInfo = State<LoadInfoUIView, LoadInfoUIController>(UIAppState.LOAD_INFO_UI);
        Add<Button>(loadInfo, "buttonSkip", Add<Transform>(loadInfo, "tutorialGO"));
        var video = State<VideoMenuUIView, VideoMenuUIController>(UIAppState.VIDEO_UI);
        Rating(video, Add<Transform>(video, "goStarRatingPanel"));
        // What ShowResetPanel and ShowVisitorImagePanel turn on and off.
        Transform reset = Add<Transform>(video, "goResetPanel"), visitor = Add<Transform>(video, "visitorImagePanel");
        Add<Button>(video, "btnResetVote", reset);
        Add<Button>(video, "btnVoteAgain", reset);
        Add<Button>(video, "btnVisitorProfile", visitor);
        Add<Image>(video, "visitorImageUser", visitor);
        Add<Text>(video, "visitorName", visitor);
        Add<Text>(video, "noMoreVideosGO").text = "NO MORE VIDEOS";
        State<TopMenuUIView, TopMenuUIController>(UIAppState.TOP_UI);
        var profile = State<ProfileMenuView, ProfileMenuUIController>(UIAppState.PROFILE_UI);
        Fit(profile, "imgUserProfilePic");
        Fit(profile, "imgUserBackground");
        // The following mark shown in place of the follow button.
        Add<Text>(profile, "goFollowing").text = "FOLLOWING";
        State<RecordMenuUIView, RecordMenuUIController>(UIAppState.RECORD_UI);
        State<PhotoMenuView, PhotoMenuUIController>(UIAppState.PHOTO_UI);
        State<SearchMenuUIView, SearchMenuController>(UIAppState.SEARCH_UI);
        var preview = State<VideoPreviewMenuUIView, VideoPreviewMenuUIController>(UIAppState.VIDEO_PREVIEW_UI);
        var single = State<SingleMenuUIView, SingleVideoMenuUIController>(UIAppState.SINGLE_VIDEO_UI);
        Rating(single, single.transform);
        Fit(single, "imgVisitorProfile");

        var loader = Panel<LoaderUIView, LoaderUIController>("LoaderUI");
        // One cover per transition: the black panel fades, the star scales, four stars appear.
        var transition = Panel<TransitionUIView, TransitionUIController>("TransitionUI");
        GameObject[] covers = Many<Transform>(transition, "transitionGO", 3, transition.transform);
        Add<Image>(transition, "blackPanel", covers[0].transform).color = new Color(0, 0, 0, 0);
        transition.imageStar = Add<Image>(transition, "rectStar", covers[1].transform);
        Many<Image>(transition, "stars", 4, covers[2].transform);
        transition.starColors = new[] { Color.red, Color.cyan, Color.yellow };
        View<PopupView>("Popup");
        View<NotificationView>("Notification");

        var app = Obj("AppManager", null).AddComponent<AppManager>();
        var pool = Obj("PoolManager", null).AddComponent<PoolManager>();
        pool.resourceManager = pool.gameObject.AddComponent<ResourceManager>();
        var pools = new List<ObjectData>();
        T Prefab<T>(string name) where T : Component
        {
            GameObject go = Obj(name, null);
            pools.Add(new ObjectData { name = name, count = 3, dataObject = go, shouldExpand = true });
            return go.AddComponent<T>();
        }
        var top = Prefab<TopView>(AppConstants.TOP_PREFAB);
        top.color = new[] { Color.yellow, Color.white, Color.red, Color.cyan };
        Fit(top, "imgProfilePic");
        Fit(Prefab<FollowItemView>(AppConstants.FOLLOW_ITEM_PREFAB), "imgProfile");
        Add<Text>(Prefab<SearchItemView>(AppConstants.SEARCH_ITEM_PREFAB), "goFollowing").text = "FOLLOWING";
        var grid = Prefab<VideoPorfileView>(AppConstants.PROFILE_VIDEO_PREFAB);
        Fit(grid, "imgVideo");
        // Frames for the states P, E, B, T and any other.
        grid.sprVideoFrames = new[] { "P", "E", "B", "T", "" }.Select(s =>
            Sprite.Create(new Texture2D(4, 4, TextureFormat.RGB24, false) { name = "frame" + s }, new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
        Prefab<CommentItemView>(AppConstants.COMMENT_ITEM_PREFAB);
        foreach (string player in new[] { AppConstants.VIDEO_PLAYER_PREFAB, AppConstants.SINGEL_VIDEO_PLAYER_PREFAB, AppConstants.PROFILE_VIDEO_PLAYER_PREFAB })
            Prefab<VideoPlayer>(player);
        pool.resourceManager.pools = pools.ToArray();

        app.loaderUIController = loader.GetComponent<LoaderUIController>();
        app.transitionUIController = transition.GetComponent<TransitionUIController>();
        app.videoMenuUIController = video.GetComponent<VideoMenuUIController>();
        app.singleVideoMenuUIController = single.GetComponent<SingleVideoMenuUIController>();
        app.videoPreviewMenuUIController = preview.GetComponent<VideoPreviewMenuUIController>();
        app.profileMenuUIController = profile.GetComponent<ProfileMenuUIController>();
        app.poolManager = pool;
        app.audioManager = Obj("AudioManager", null).AddComponent<AudioManager>();
        app.uiCamera = Obj("Main Camera", null).AddComponent<Camera>();

        var ui = Obj("UIManager", null).AddComponent<UIManager>();
        ui.mainCanvas = canvas.GetComponent<Canvas>();
        ui.UIData = data.ToArray();

        foreach (GameObject root in new[] { canvas, app.gameObject, pool.gameObject, app.audioManager.gameObject, app.uiCamera.gameObject, ui.gameObject })
            root.SetActive(true);
    }

    // The voting parts VideoMenuUIView and SingleMenuUIView share: five live stars (under stars),
    // the rating stars in their fading group, particles, the crosshair's Image and drag trigger,
    // and the VFX animator with its AnimatorStateMachine.
    static void Rating(UIBaseView view, Transform stars)
    {
        Many<Image>(view, "imgStars", 5, stars);
        CanvasGroup group = Add<CanvasGroup>(view, "canvasGroupStars");
        group.alpha = 0;
        Many<Image>(view, "imgRateStars", 5, group.transform);
        Many<ParticleSystem>(view, "particles", 5, view.transform);
        Image crosshair = Add<Image>(view, "rectCrosshair");
        Set(view, "crosshairEventTrigger", crosshair.gameObject.AddComponent<EventTrigger>());
        EngineHost.AttachBehaviour(Add<Animator>(view, "vfxAnimator"), new AnimatorStateMachine());
    }

    // An Image with the AspectRatioFitter the code takes from it.
    static void Fit(Component owner, string field) => Add<Image>(owner, field).gameObject.AddComponent<AspectRatioFitter>();

    // Roots are built inactive and activated at the end of Build; children follow their parent.
    static GameObject Obj(string name, Transform parent, bool active = false)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        else go.SetActive(active);
        return go;
    }

    static T Attach<T>(GameObject go) where T : Component =>
        typeof(Transform).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : go.AddComponent<T>();

    static FieldInfo Field(object owner, string field) =>
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    static void Set(object owner, string field, object value) => Field(owner, field).SetValue(owner, value);

    // A child named after the owner's field, carrying T, set into that field as the object, the T,
    // or its RectTransform.
    static T Add<T>(Component owner, string field, Transform parent = null) where T : Component
    {
        GameObject go = Obj(field, parent ?? owner.transform);
        T c = Attach<T>(go);
        Type type = Field(owner, field).FieldType;
        Set(owner, field, type == typeof(GameObject) ? go : type.IsInstanceOfType(c) ? c : go.transform);
        return c;
    }

    // n children named after the owner's array field, each carrying T, set into that array.
    static GameObject[] Many<T>(Component owner, string field, int n, Transform parent) where T : Component
    {
        Type type = Field(owner, field).FieldType.GetElementType();
        var objects = new GameObject[n];
        Array items = Array.CreateInstance(type, n);
        for (int i = 0; i < n; i++)
        {
            objects[i] = Obj(field, parent);
            T c = Attach<T>(objects[i]);
            items.SetValue(type == typeof(GameObject) ? objects[i] : c, i);
        }
        Set(owner, field, items);
        return objects;
    }
}

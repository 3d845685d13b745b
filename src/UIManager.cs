/*
 * Maps each UI state to its panel and opens or closes screens by calling OnEnter or OnExit on the
 * UIBaseController found on the panel or one of its parents. The map is built once in Awake from
 * the UIData array, and Start opens the splash screen. The two-argument Show and Hide call the
 * base controller directly. The single-argument forms first cast to the controller type each state
 * expects. States missing from the map are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a UI state with its panel object for setup in the Inspector.
/// </summary>
[System.Serializable]
public class UIData{
    public UIAppState UIState;
    public GameObject UIPanel;
}

public class UIManager : MonoSingleton<UIManager>
{
    public static float DEFAULT_WIDTH = 1080f;
    public static float DEFAULT_HEIGHT = 1920f;

    public Canvas mainCanvas;
    public UIData[] UIData;

    /// <summary>
    /// Filled only in Awake, so entries added to UIData later are never found.
    /// </summary>
    private Dictionary<UIAppState, GameObject> UIStateDictionary = 
        new Dictionary<UIAppState, GameObject>();

    private void Awake()
    {
        // Caps rendering at 60 frames per second for the whole app.
        Application.targetFrameRate = 60;

        for (int i = 0; i < UIData.Length; i++)
        {
            // Dictionary.Add throws on a repeated UIState, so each state may appear only once in
            // UIData.
            UIStateDictionary.Add(UIData[i].UIState, UIData[i].UIPanel);
        }
    }

    private void Start() {
        // Start follows this object's Awake, so the map is already filled when the splash screen
        // opens.
        Show(UIAppState.SPLASH_UI);
    }

    /// <summary>
    /// Returns the first T on the panel or its ancestors, or null when the state has no panel or no
    /// such component exists.
    /// </summary>
    public T GetContoller<T>(UIAppState type) where T : Component
    {
        if (UIStateDictionary.ContainsKey(type))
            return UIStateDictionary[type].GetComponentInParent<T>();
        else
            return null;
    }

    public void Show(UIAppState state, float time)
    {
        // Calls OnEnter on the UIBaseController found by searching upward from the panel.
        if (UIStateDictionary.ContainsKey(state))
            UIStateDictionary[state].GetComponentInParent<UIBaseController>().OnEnter();
    }
    public void Hide(UIAppState state, float time)
    {
        if (UIStateDictionary.ContainsKey(state))
            UIStateDictionary[state].GetComponentInParent<UIBaseController>().OnExit();
    }
    public void Show(UIAppState state)
    {
        if (UIStateDictionary.ContainsKey(state))
        {
            UIBaseController uIBaseController = UIStateDictionary[state].GetComponentInParent<UIBaseController>();
            // The component found for each state must be of the listed type; otherwise the as cast
            // gives null and the call throws. A mapped state with no branch here opens nothing.
            if (state == UIAppState.SPLASH_UI) {
                (uIBaseController as SplashMenuUIController).OnEnter();
            }
            else if (state == UIAppState.LOGIN_UI) {
                (uIBaseController as LoginMenuUIController).OnEnter();
            }
            else if (state == UIAppState.SIGNUP_UI) {
                (uIBaseController as SignUpMenuUIController).OnEnter();
            }
            else if (state == UIAppState.LOAD_INFO_UI) {
                (uIBaseController as LoadInfoUIController).OnEnter();
            }
            else if (state == UIAppState.VIDEO_UI) {
                (uIBaseController as VideoMenuUIController).OnEnter();
            }
            else if (state == UIAppState.TOP_UI) {
                (uIBaseController as TopMenuUIController).OnEnter();
            }
            else if (state == UIAppState.PROFILE_UI) {
                (uIBaseController as ProfileMenuUIController).OnEnter();
            }
            else if (state == UIAppState.RECORD_UI) {
                (uIBaseController as RecordMenuUIController).OnEnter();
            }
            else if (state == UIAppState.PHOTO_UI) {
                (uIBaseController as PhotoMenuUIController).OnEnter();
            }
            else if (state == UIAppState.SEARCH_UI) {
                (uIBaseController as SearchMenuController).OnEnter();
            }
            else if (state == UIAppState.VIDEO_PREVIEW_UI) {
                (uIBaseController as VideoPreviewMenuUIController).OnEnter();
            }
            else if (state == UIAppState.SINGLE_VIDEO_UI) {
                (uIBaseController as SingleVideoMenuUIController).OnEnter();
            }
        }
    }
    public void Hide(UIAppState state)
    {
        if (UIStateDictionary.ContainsKey(state))
        {
            UIBaseController uIBaseController = UIStateDictionary[state].GetComponentInParent<UIBaseController>();
            // Uses the same state-to-type pairs as Show but calls OnExit instead.
            if (state == UIAppState.SPLASH_UI) {
                (uIBaseController as SplashMenuUIController).OnExit();
            }
            else if (state == UIAppState.LOGIN_UI) {
                (uIBaseController as LoginMenuUIController).OnExit();
            }
            else if (state == UIAppState.SIGNUP_UI) {
                (uIBaseController as SignUpMenuUIController).OnExit();
            }
            else if (state == UIAppState.LOAD_INFO_UI) {
                (uIBaseController as LoadInfoUIController).OnExit();
            }
            else if (state == UIAppState.VIDEO_UI) {
                (uIBaseController as VideoMenuUIController).OnExit();
            }
            else if (state == UIAppState.TOP_UI) {
                (uIBaseController as TopMenuUIController).OnExit();
            }
            else if (state == UIAppState.PROFILE_UI) {
                (uIBaseController as ProfileMenuUIController).OnExit();
            }
            else if (state == UIAppState.RECORD_UI) {
                (uIBaseController as RecordMenuUIController).OnExit();
            }
            else if (state == UIAppState.PHOTO_UI) {
                (uIBaseController as PhotoMenuUIController).OnExit();
            }
            else if (state == UIAppState.SEARCH_UI) {
                (uIBaseController as SearchMenuController).OnExit();
            }
            else if (state == UIAppState.VIDEO_PREVIEW_UI) {
                (uIBaseController as VideoPreviewMenuUIController).OnExit();
            }
            else if (state == UIAppState.SINGLE_VIDEO_UI) {
                (uIBaseController as SingleVideoMenuUIController).OnExit();
            }
        }
    }
}

using UnityEngine;

/// <summary>
/// Base for the screen controllers. The engine's messages are passed on to the OnAwake, OnStart
/// and OnUpdate overrides, and the view on the same object is shown on enter and hidden on exit.
/// </summary>
public class UIBaseController : MonoBehaviour
{
    #region Variables

    protected UIBaseView baseView;

    protected AppManager appManager => AppManager.Instance;

    #endregion

    #region Unity LifeCycle
    private void Awake()
    {
        baseView = GetComponent<UIBaseView>();
        OnAwake();
    }

    private void Start()
    {
        OnStart();
    }

    private void Update()
    {
        OnUpdate();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
    }
    #endregion

    #region Base Class
    public virtual void OnEnter()
    {
        baseView.Show();
    }

    public virtual void OnExit()
    {
        baseView.Hide();
    }

    public virtual void Initialize()
    {
    }
    #endregion

    #region Functions
    /// <summary>
    /// Switches screens behind the transition cover: once the cover is up, the current state is
    /// hidden and kept as the previous one, the next state is shown, and the cover is taken down.
    /// A call made while a transition is running is dropped by the transition controller.
    /// </summary>
    protected void ShowNextState(UIAppState state, int transitionIndex = 0)
    {
        appManager.transitionUIController.ShowSceneTransition(() =>
        {
            UIManager.Instance.Hide(appManager.currentState);
            appManager.previousState = appManager.currentState;
            appManager.currentState = state;
            UIManager.Instance.Show(state);
            appManager.transitionUIController.HideSceneTransition();
        }, transitionIndex);
    }
    #endregion
}

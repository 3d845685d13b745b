/*
 * Runs the splash screen. On entry it prepares and plays the view's video, and shows a text
 * animation when the video reaches its end. Pressing Start fades the video out and moves to the
 * info-loading state if a user is already signed in, or to login otherwise.
 */
using Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Video;

public class SplashMenuUIController : UIBaseController
{
    #region Variables

    private SplasMenuUIView splashMenuView;

    #endregion

    #region Unity LifeCycle
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        splashMenuView = baseView as SplasMenuUIView;
    }
    #endregion

    #region Base Class
    public override void OnEnter()
    {
        base.OnEnter();
        Initialize();
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        RemoveListener();
        splashMenuView.Clean();
    }

    public override void Initialize()
    {
        splashMenuView.Init();
        // Play follows Prepare directly. VideoPlayer finishes preparing on its own before it
        // starts playback.
        splashMenuView.videoPlayer.Prepare();
        splashMenuView.videoPlayer.Play();
    }
    #endregion

    #region Functions

    private void AddListener()
    {
        splashMenuView.btnStart.onClick.AddListener(OnClickStart);
        splashMenuView.videoPlayer.loopPointReached += OnVideoEndReach;
    }

    private void RemoveListener()
    {
        splashMenuView.btnStart.onClick.RemoveListener(OnClickStart);
        splashMenuView.videoPlayer.loopPointReached -= OnVideoEndReach;
    }
    #endregion

    #region Button Listener
    private void OnVideoEndReach(VideoPlayer video)
    {
        splashMenuView.ShowTextAnimation();
    }

    private void OnClickStart()
    {
        // Both branches fade the video first. The state change does not wait for the 0.5 s fade to
        // finish.
        if (appManager.userController.hasCurrentlySignedIn)
        {
            HideVideo();
            ShowNextState(UIAppState.LOAD_INFO_UI);
        }
        else
        {
            HideVideo();
            ShowNextState(UIAppState.LOGIN_UI);
        }
        appManager.audioManager.play_sfx("Audio/SFX/click", Vector3.zero, 0f);
    }

    private void HideVideo()
    {
        float alphaIn = 1;
        float alphaTarget = 0;
        // Tweens a local alpha from 1 to 0 over 0.5 s and pushes each value to the view on every
        // update.
        DOTween.To(() => alphaIn, x => alphaIn = x, alphaTarget, 0.5f).OnUpdate(delegate {
            splashMenuView.SetVideoAlpha(alphaIn);
        });
    }

    #endregion
}

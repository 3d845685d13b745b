/*
 * Splash screen view that exposes its video player read-only. Init hides the start button, and
 * ShowTextAnimation shows it and fades the start text to full alpha over one second, yoyoing
 * forever.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Video;

public class SplasMenuUIView : UIBaseView
{
    [SerializeField]
    private VideoPlayer _videoPlayer;
    public VideoPlayer videoPlayer { get { return _videoPlayer; } }
    public Button btnStart;
    public Text txtStart;

    #region Overrides 
    public override void Init()
    {
        base.Init();
        // Killing the endless fade here stops it from still running after Clean, which calls Init.
        txtStart.DOKill();
        btnStart.gameObject.SetActive(false);
    }

    #endregion Overrides

    #region Public methods

    public void SetVideoAlpha(float val)
    {
        _videoPlayer.targetCameraAlpha = val;
    }

    public void ShowTextAnimation()
    {
        btnStart.gameObject.SetActive(true);
        txtStart.DOFade(1f, 1f).SetLoops(-1, LoopType.Yoyo);
    }

    public override void Clean()
    {
        base.Clean();
        Init();
    }
    #endregion Public methods
}

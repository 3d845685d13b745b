/*
 * Holds the widgets of the video rating screen: a crosshair, star fill images, rating stars with
 * particles, a timer fill, a VFX animator, and panels for no more videos, rating, resetting a vote
 * and the visitor's picture. Init must run before the other methods because it caches the
 * crosshair's start position and Image, which ShowNoMoreVideos, MoveCrossHair and Clean use. Clean
 * resets the crosshair and stars and turns the video image black.
 */
using DG.Tweening;
using UMP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Common;

public class VideoMenuUIView : UIBaseView
{
    public GameObject noMoreVideosGO;
    public Camera videoCamera;
    public UniversalMediaPlayer universalMediaPlayer;
    public RawImage videoImage;
    public Image imageFill;
    public Button btnBack;
    public RectTransform rectCrosshair;
    public EventTrigger crosshairEventTrigger;
    public Animator vfxAnimator;

    public Image[] imgStars;
    public Button[] btnStars;
    public Image[] imgRateStars;
    public ParticleSystem[] particles;

    public Button btnTopTen;
    public Button btnProfile;
    public Button btnRecord;

    public Image imgUser;

    public CanvasGroup canvasGroupStars;

    Vector3 startCrosshairPosition;
    Image imgCrosshair;

    AnimatorStateMachine animStateMachine;

    public RectTransform videoPlayerPanel;
    public RawImage videoRawImage;
    public AspectRatioFitter videoAspectRatioFitter;

    public GameObject goStarRatingPanel;
    public GameObject goResetPanel;
    public Button btnResetVote;
    public Button btnVoteAgain;
    public Button btnVisitorProfile;
    public Image visitorImageUser;
    public Text visitorName;
    public GameObject visitorImagePanel;


    public override void Init()
    {
        base.Init();
        // Captured once so ResetCrosshair can put the crosshair back here after it has been moved.
        startCrosshairPosition = rectCrosshair.position;
        imgCrosshair = rectCrosshair.GetComponent<Image>();

        ResetParticle();
        ShowNoMoreVideos(false);
        // Starts with the rating panel visible and the reset panel hidden; ShowResetPanel(false)
        // also shows the visitor image panel.
        ShowRateStarPanel(true);
        ShowResetPanel(false);
        
    }

    public override void Clean()
    {
        base.Clean();
        ResetCrosshair();
        ResetStars();
        MoveCrossHair(false, true);

        videoRawImage.color = Color.black;
    }

    public void ShowNoMoreVideos(bool show)
    {
        noMoreVideosGO.SetActive(show);
        imgCrosshair.gameObject.SetActive(!show);
    }

    public void ShowVisitorImagePanel(bool show)
    {
        visitorImagePanel.SetActive(show);
    }

    /// <summary>
    /// Utils.GetIndexOfScore turns the score into the animator's "random" value, which picks the
    /// effect. Old listeners on the AnimatorStateMachine behaviour are cleared so a previous
    /// callback cannot fire. When the animation ends, the callback runs once and "random" goes back
    /// to 0. The animator needs an AnimatorStateMachine behaviour, or GetBehaviour returns null and
    /// the listener calls throw.
    /// </summary>
    public void ShowVFX(UnityAction callback = null, float score = 0f)
    {
        int index = Utils.GetIndexOfScore(score);
        vfxAnimator.SetInteger("random", index);

        if(this.animStateMachine != null)
        {
            this.animStateMachine = null;
        }

        this.animStateMachine = this.vfxAnimator.GetBehaviour<AnimatorStateMachine>();
        
        this.animStateMachine.RemoveAllListener();
        this.animStateMachine.AddEndListener(() =>
        {
            if (callback != null)
            {
                callback();
                callback = null;
            }

            this.vfxAnimator.SetInteger("random", 0);
        });
    }    

    public void SetTimer(float time)
    {
        imageFill.fillAmount = time;
    }

    /// <summary>
    /// Moving shows the crosshair at full opacity; otherwise it dims to fade, which is 0.25 by
    /// default. Passing init makes the change instant instead of taking 0.2 s, which is how Clean
    /// uses it.
    /// </summary>
    public void MoveCrossHair(bool move, bool init = false, float fade = 0.25f)
    {
        imgCrosshair.DOKill();
        imgCrosshair.DOFade(move ? 1f : fade, init ? 0 : 0.2f);
    }

    public void ResetCrosshair()
    {
        rectCrosshair.position = startCrosshairPosition;
    }

    public void SetStarFill(int index, float amount)
    {
        imgStars[index].fillAmount = amount;
    }

    public void SetRateStarFill(int index, float amount)
    {
        imgRateStars[index].fillAmount = amount;

        // A positive fill also makes the star opaque, but a zero fill leaves its alpha alone;
        // ResetStarAlpha is what hides the stars.
        if (amount > 0)
        {
            SetStarAlpha(imgRateStars[index], 1);
        }
    }

    public void SetStarAlpha(Image img, float alpha)
    {
        Color color = img.color;
        color.a = alpha;
        img.color = color;
    }

    public void ShowParticle(int index)
    {
        // The object is activated before Play because ResetParticle leaves every particle
        // inactive.
        particles[index].gameObject.SetActive(true);
        particles[index].Play();
    }

    public void ResetStars()
    {
        for (int i = 0; i < imgStars.Length; i++)
        {
            SetStarFill(i, 0);
        }

        for (int i = 0; i < imgRateStars.Length; i++)
        {
            SetRateStarFill(i, 0);
        }
    }

    public void ResetStarAlpha()
    {
        for (int i = 0; i < imgRateStars.Length; i++)
        {
            SetStarAlpha(imgRateStars[i], 0);
        }

        ResetParticle();
    }

    public void ResetParticle()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].gameObject.SetActive(false);
        }
    }

    public void ShowRateStarPanel(bool show)
    {
        this.goStarRatingPanel.SetActive(show);
    }

    /// <summary>
    /// The visitor image panel always takes the opposite state of the reset panel.
    /// </summary>
    public void ShowResetPanel(bool show)
    {
        this.goResetPanel.SetActive(show);
        this.ShowVisitorImagePanel(!show);
    }
}

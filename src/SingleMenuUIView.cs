/*
 * Gameplay screen view for a video, with a crosshair, a fill timer, score stars, rating stars,
 * particles and an animator-driven effect. Init records the crosshair's start position and its
 * Image, so Init must run before ResetCrosshair or MoveCrossHair. Clean puts the crosshair back,
 * empties all stars and fades the crosshair instantly. ShowVFX picks an animation from the score
 * and runs a callback when the animator's state machine behaviour reports its end. Rate stars
 * become opaque when filled, and ResetStarAlpha makes them transparent again and hides every
 * particle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Video;
using Common;
using UnityEngine.Events;

public class SingleMenuUIView : UIBaseView
{
    public VideoPlayer videoPlayer;
    public RawImage rawImageVideo;
    public AspectRatioFitter asfVideo;
    public Button btnBack;
    public Button btnRecord;
    public Button btnComment;
    public Button btnProfile;
    public Image imgVisitorProfile;
    public Image imgFillTimer;
    public Image[] imgStars;
    public CanvasGroup canvasGroupStars;
    public Image[] imgRateStars;
    public RectTransform rectCrosshair;
    public EventTrigger crosshairEventTrigger;
    public ParticleSystem[] particles;

    public Animator vfxAnimator;
    public Text txtName;

    private Vector3 startCrosshairPosition;
    private Image imgCrosshair;
    AnimatorStateMachine animStateMachine;

    public override void Init()
    {
        base.Init();
        ResetParticle();
        startCrosshairPosition = rectCrosshair.position;
        imgCrosshair = rectCrosshair.GetComponent<Image>();
    }

    public override void Clean()
    {
        base.Clean();
        ResetCrosshair();
        ResetStars();
        MoveCrossHair(false, true, 0.25f);
    }

    /// <summary>
    /// Utils.GetIndexOfScore turns the score into the animator's "random" integer. The end listener
    /// sets that integer back to 0 and nulls the captured callback after one call, so each ShowVFX
    /// callback runs at most once.
    /// </summary>
    public void ShowVFX(UnityEngine.Events.UnityAction callback = null, float score = 0f)
    {
        var index = Utils.GetIndexOfScore(score);

        vfxAnimator.SetInteger("random", index);

        if (animStateMachine != null)
        {
            animStateMachine = null;
        }

        animStateMachine = vfxAnimator.GetBehaviour<AnimatorStateMachine>();
        animStateMachine.RemoveAllListener();
        animStateMachine.AddEndListener(() =>
        {
            if (callback != null)
            {
                callback();
                callback = null;
            }

            vfxAnimator.SetInteger("random", 0);
        });
    }

    public void SetTimer(float time)
    {
        imgFillTimer.fillAmount = time;
    }

    /// <summary>
    /// Alpha goes to 1 while moving and to the fade value otherwise. Setting init makes the change
    /// instant, with 0 duration instead of 0.2 seconds.
    /// </summary>
    public void MoveCrossHair(bool move, bool init = false, float fade = 0.25f)
    {
        imgCrosshair.DOKill();
        imgCrosshair.DOFade(move ? 1f : fade, init ? 0f : 0.2f);
        
    }

    public void ResetCrosshair()
    {
        rectCrosshair.position = startCrosshairPosition;
    }

    /// <summary>
    /// The index must be within particles. The object is activated before Play because
    /// ResetParticle deactivates every particle.
    /// </summary>
    public void ShowParticle(int index)
    {
        particles[index].gameObject.SetActive(true);
        particles[index].Play();
    }

    public void SetStarFill(int index, float amount)
    {
        imgStars[index].fillAmount = amount;
    }

    public void SetRateStarFill(int index, float amount)
    {
        imgRateStars[index].fillAmount = amount;

        // A fill of zero leaves alpha unchanged, so ResetStars empties rate stars without hiding
        // them; ResetStarAlpha is what hides them.
        if (amount > 0f)
        {
            SetStarAlpha(imgRateStars[index], 1f);
        }
    }

    public void ResetStars()
    {
        for (int i = 0; i < imgStars.Length; i++)
        {
            SetStarFill(i, 0f);
        }

        for (int i = 0; i < imgRateStars.Length; i++)
        {
            SetRateStarFill(i, 0f);
        }
    }

    public void SetImageProfile(Sprite sprite, float width = 0f, float heigth = 0f)
    {
        imgVisitorProfile.sprite = sprite;

        // The ratio changes only when both sizes are non-zero. For example, 300 by 600 gives 0.5.
        if (width != 0f && heigth != 0f)
        {
            imgVisitorProfile.GetComponent<AspectRatioFitter>().aspectRatio = width / heigth;
        }
    }

    public void SetName(string name)
    {
        txtName.text = name;
    }

    public void ResetStarAlpha()
    {
        for (int i = 0; i < imgRateStars.Length; i++)
        {
            SetStarAlpha(imgRateStars[i], 0f);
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

    /// <summary>
    /// Color is a struct, so a copy is edited and then assigned back.
    /// </summary>
    public void SetStarAlpha(Image img, float alpha)
    {
        var tempColor = img.color;
        tempColor.a = alpha;
        img.color = tempColor;
    }
}

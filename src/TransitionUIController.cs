/*
 * Plays a full-screen scene transition in one of three tweened styles, then reverses it, running
 * an optional callback when each half finishes. ShowSceneTransition shows the view, stores the
 * callback and style index, and starts a fade, star-scale or four-star tween. HideSceneTransition
 * reuses the stored index to run the matching reverse tween. The showSceneTransition flag blocks a
 * second show; it is cleared by Hide when a reverse tween completes. A hide while no show is
 * active does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class TransitionUIController : UIBaseController
{
    [SerializeField]
    private float transitionTime = 0.2f;
    [SerializeField]
    private float transitionDelayTime = 0.1f;

    /// <summary>
    /// Pending callbacks; each completion handler runs its callback once and then nulls it, so a
    /// later transition passed no callback does not repeat an old one.
    /// </summary>
    private UnityAction OnFinishedShowTransition;
    private UnityAction OnFinishedHideTransition;

    private TransitionUIView transitionUIView;
    private bool showSceneTransition = false;
    /// <summary>
    /// Style index from ShowSceneTransition, kept so the hide runs the reverse of the same style: 0
    /// fade, 1 star scale, 2 progressive stars.
    /// </summary>
    private int currentIndex;

    public bool hasCurrentSceneTransition => showSceneTransition;
    /// <summary>
    /// Same flag as above: true from the start of a show until the reverse tween completes, so it
    /// also covers the show tween itself.
    /// </summary>
    public bool isInTransition => showSceneTransition;

    protected override void OnStart()
    {
        base.OnStart();
        // The tweens below read blackPanel, rectStar and stars through this cast reference, so it
        // must be set before any transition starts.
        transitionUIView = baseView as TransitionUIView;
        transitionUIView.Init();
        showSceneTransition = false;
    }

    private void Show(int index)
    {
        baseView.Show();
        transitionUIView.Show(true, index);
    }

    private void Hide(int index)
    {
        transitionUIView.Show(false, index);
        baseView.Hide();
        showSceneTransition = false;
    }

    public void ShowSceneTransition(UnityAction callback = null, int index = 0)
    {
        // A show requested while one is active is dropped, including its callback.
        if (showSceneTransition == true)
        {
            return;
        }

        currentIndex = index;
        this.Show(index);        
        
        if (callback != null)
        {
            OnFinishedShowTransition = callback;
            callback = null;
        }

        ShowTransition(index);

        // From here HideSceneTransition is accepted, even while the show tween is still playing.
        showSceneTransition = true;        
    }
    

    public void HideSceneTransition(UnityAction callback = null)
    {
        if (showSceneTransition == false)
        {
            return;
        }

        if (callback != null)
        {
            OnFinishedHideTransition = callback;
            callback = null;
        }

        HideTransition(currentIndex);        
    }

    private void ShowTransition(int index)
    {
        switch (index)
        {
            case 0:
                ShowFadeTransition();
                break;

            case 1:
                ShowScaleTransition();
                break;

            case 2:
                ShowProgressiveTransition();
                break;

            // Any other index starts no tween, so the stored show callback is not run.
            default:
                break;
        }
    }

    private void HideTransition(int index)
    {
        switch (index)
        {
            case 0:
                HideFadeTransition();
                break;

            case 1:
                HideScaleTransition();
                break;

            case 2:
                HideProgressiveTransition();
                break;

            default:
                break;
        }
    }

    private void ShowFadeTransition()
    {
        // Fades the panel's alpha to 1 over transitionTime, which is 0.2 s by default.
        transitionUIView.blackPanel.DOFade(1f, transitionTime).OnComplete(() =>
        {
            if (OnFinishedShowTransition != null)
            {
                OnFinishedShowTransition();
                OnFinishedShowTransition = null;
            }
        });
    }

    private void HideFadeTransition()
    {
        transitionUIView.blackPanel.DOFade(0f, transitionTime).OnComplete(() =>
        {
            if (OnFinishedHideTransition != null)
            {
                OnFinishedHideTransition();
                OnFinishedHideTransition = null;
            }

            // Hide runs after the callback, so the callback still sees the view shown and the flag
            // set.
            this.Hide(currentIndex);            
        });
    }

    private void ShowScaleTransition()
    {
        transitionUIView.SetStarColor();

        // Scales the star up to 8 times its size after transitionDelayTime. With the defaults the
        // growth runs from 0.1 s to 0.3 s.
        transitionUIView.rectStar.DOScale(Vector3.one * 8, transitionTime)
                               .SetEase(Ease.InBounce)
                               .SetDelay(transitionDelayTime)
                               .OnComplete(() =>
                               {
                                   if (OnFinishedShowTransition != null)
                                   {
                                       OnFinishedShowTransition();
                                       OnFinishedShowTransition = null;
                                   }
                               });

        // The rotation has no delay. With the defaults it spins a full turn from 0 to 0.2 s,
        // finishing before the scale does.
        transitionUIView.rectStar.DORotate(Vector3.forward * 360, transitionTime, RotateMode.FastBeyond360);
    }

    private void HideScaleTransition()
    {
        transitionUIView.rectStar.DOScale(Vector2.zero, transitionTime)
                               .SetEase(Ease.OutBounce)
                               .SetDelay(transitionDelayTime)
                               .OnComplete(() =>
                               {
                                   if (OnFinishedHideTransition != null)
                                   {
                                       OnFinishedHideTransition();
                                       OnFinishedHideTransition = null;
                                   }

                                   this.Hide(currentIndex);                                     
                                   // Resets the star view after hiding, ready for the next scale
                                   // show.
                                   transitionUIView.ResetTransitionView();
                               });

        transitionUIView.rectStar.DORotate(Vector3.zero, transitionTime);
    }

    private void ShowProgressiveTransition()
    {
        // Each of the four stars fades in over 0.1 s in turn, so this style lasts 0.4 s whatever
        // transitionTime is.
        float timePerStep = 0.1f;

        transitionUIView.SetStarsColor();

        DOTween.Sequence().Append(transitionUIView.stars[0].DOFade(1f, timePerStep))
                          .Append(transitionUIView.stars[1].DOFade(1f, timePerStep))
                          .Append(transitionUIView.stars[2].DOFade(1f, timePerStep))
                          .Append(transitionUIView.stars[3].DOFade(1f, timePerStep))
                          .AppendCallback(() =>
                          {
                              if (OnFinishedShowTransition != null)
                              {
                                  OnFinishedShowTransition();
                                  OnFinishedShowTransition = null;
                              }
                          });
    }

    private void HideProgressiveTransition()
    {
        float timePerStep = 0.1f;

        // Fades the stars out in reverse order, index 3 down to 0, mirroring the show.
        DOTween.Sequence().Append(transitionUIView.stars[3].DOFade(0f, timePerStep))
                          .Append(transitionUIView.stars[2].DOFade(0f, timePerStep))
                          .Append(transitionUIView.stars[1].DOFade(0f, timePerStep))
                          .Append(transitionUIView.stars[0].DOFade(0f, timePerStep))
                          .AppendCallback(() =>
                          {
                              if (OnFinishedHideTransition != null)
                              {
                                  OnFinishedHideTransition();
                                  OnFinishedHideTransition = null;
                              }

                              // Hide runs last and clears the flag, which allows a new show.
                              this.Hide(currentIndex);    
                          });
    }    
}

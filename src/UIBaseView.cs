/*
 * Base for fading menu panels: Awake caches the CanvasGroup, and every show or hide method tweens
 * its alpha with DOTween. Init and Clean are empty hooks that subclasses override and chain to.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class UIBaseView : MonoBehaviour
{
    protected CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public virtual void Clean()
    {
    }

    public virtual void Init()
    {
    }

    public virtual void ShowMenu(float time = 1.0f, Action callback = null)
    {
        // SetUpdate(true) runs the fade on unscaled time, so it still plays while Time.timeScale
        // is 0. Input is enabled only after the fade ends, and no earlier tween is killed, so
        // overlapping calls both run.
        canvasGroup.DOFade(1, time).OnComplete(() =>
        {
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;

            if (callback != null)
            {
                callback.Invoke();
            }
        }).SetUpdate(true);
    }

    public virtual void HideMenu(float time = 1.0f, Action callback = null)
    {
        canvasGroup.DOFade(0, time).OnComplete(() =>
        {
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;

            if (callback != null)
            {
                callback.Invoke();
            }
        }).SetUpdate(true);
    }

    public virtual void Show(Action callback = null, float time = 0.2f)
    {
        // Unlike ShowMenu, this kills earlier fades on the group first and sets interactable at
        // once; raycasts are blocked only once the panel is fully visible.
        canvasGroup.DOKill();
        canvasGroup.interactable = true;
        
        canvasGroup.DOFade(1, time).OnComplete(() =>
        {
            canvasGroup.blocksRaycasts = true;

            if (callback != null)
            {
                callback.Invoke();
                callback = null;
            }

        }).SetUpdate(true);
    }

    public virtual void Hide(Action callback = null, float time = 0.2f)
    {
        canvasGroup.DOKill();
        // Interactable is cleared at once, so controls stop responding while the panel is still
        // fading out.
        canvasGroup.interactable = false;

        canvasGroup.DOFade(0, time).OnComplete(() =>
        {
            canvasGroup.blocksRaycasts = false;

            if (callback != null)
            {
                callback.Invoke();
                callback = null;
            }
        }).SetUpdate(true);
    }
}

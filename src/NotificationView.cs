using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene's notice panel, faded through the CanvasGroup on its object (kept active with alpha 0,
/// so NotificationController finds it).
/// </summary>
public class NotificationView : UIBaseView
{
    public Text txtNotification;
    public float showTime = 2f;

    private Coroutine hideCoroutine;

    /// <summary>
    /// A new notice replaces the one showing. With autoHide the notice hides after showTime
    /// seconds and the callback runs once it is hidden; without it, the notice stays up.
    /// </summary>
    public void ShowNotification(string text, bool autoHide, UnityAction callback)
    {
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
            hideCoroutine = null;
        }

        txtNotification.text = text;
        Show();

        if (autoHide)
        {
            hideCoroutine = StartCoroutine(HideCoroutine(callback));
        }
    }

    private IEnumerator HideCoroutine(UnityAction callback)
    {
        yield return new WaitForSeconds(showTime);
        hideCoroutine = null;
        Hide(() => callback?.Invoke());
    }
}

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Shows a text on the scene's notice panel (NotificationView).
/// </summary>
public static class NotificationController
{
    public static void Show(string text, bool autoHide, UnityAction callback = null)
    {
        Object.FindObjectOfType<NotificationView>().ShowNotification(text, autoHide, callback);
    }
}

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Shows the scene's popup panel (PopupView).
/// </summary>
public static class PopupController
{
    /// <summary>
    /// The three flags show the title, the confirm button and the cancel button.
    /// </summary>
    public static void ShowPopup(string title, string description, string confirmText, string cancelText,
        bool showTitle, bool showConfirm, bool showCancel, UnityAction onConfirm, UnityAction onCancel)
    {
        Object.FindObjectOfType<PopupView>().ShowPopup(title, description, confirmText, cancelText,
            showTitle, showConfirm, showCancel, onConfirm, onCancel);
    }

    /// <summary>
    /// A popup with a single OK button.
    /// </summary>
    public static void ShowConfirmPopup(string title, string description, UnityAction onConfirm = null)
    {
        ShowPopup(title, description, "OK", "", true, true, false, onConfirm, null);
    }

    /// <summary>
    /// A yes / no question.
    /// </summary>
    public static void ShowCommonPopup(string title, string description, UnityAction onYes, UnityAction onNo = null)
    {
        ShowPopup(title, description, "YES", "NO", true, true, true, onYes, onNo);
    }
}

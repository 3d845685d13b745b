using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene's popup panel, faded through the CanvasGroup on its object (kept active with alpha 0,
/// so PopupController finds it).
/// </summary>
public class PopupView : UIBaseView
{
    public Text txtTitle;
    public Text txtDescription;
    public Button btnConfirm;
    public Button btnCancel;
    public Text txtConfirm;
    public Text txtCancel;

    /// <summary>
    /// Either button hides the popup, then runs its callback.
    /// </summary>
    public void ShowPopup(string title, string description, string confirmText, string cancelText,
        bool showTitle, bool showConfirm, bool showCancel, UnityAction onConfirm, UnityAction onCancel)
    {
        txtTitle.text = title;
        txtTitle.gameObject.SetActive(showTitle);
        txtDescription.text = description;
        txtConfirm.text = confirmText;
        txtCancel.text = cancelText;
        btnConfirm.gameObject.SetActive(showConfirm);
        btnCancel.gameObject.SetActive(showCancel);

        btnConfirm.onClick.RemoveAllListeners();
        btnCancel.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(() => Close(onConfirm));
        btnCancel.onClick.AddListener(() => Close(onCancel));

        Show();
    }

    private void Close(UnityAction callback)
    {
        Hide();
        callback?.Invoke();
    }
}

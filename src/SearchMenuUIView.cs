/*
 * Search screen view with a result container, back and search buttons, a query field and a
 * notification text. Init and Clean both run the base class work and then hide the notification
 * and empty the query.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchMenuUIView : UIBaseView
{
    public RectTransform rectContent;
    public Button btnBack;
    public Button btnSearch;
    public InputField inputSearch;
    public Text txtNotification;

    #region Overrides
    public override void Init()
    {
        base.Init();
        ResetView();
    }

    public override void Clean()
    {
        base.Clean();
        ResetView();
    }

    #endregion Overrides

    #region Public Methods

    /// <summary>
    /// This changes only the text. The notification stays hidden until something activates its
    /// GameObject.
    /// </summary>
    public void SetTextNotification(string message)
    {
        txtNotification.text = message;
    }

    #endregion Public Methods

    #region Private Methods

    private void ResetView()
    {
        txtNotification.gameObject.SetActive(false);
        inputSearch.text = string.Empty;
    }

    #endregion
}

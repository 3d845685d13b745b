/*
 * Sign-up form view with name, email, password, confirmation and birth date fields plus an error
 * banner animated with DOTween. Init and Clean collapse the banner and refill the fields with
 * default values. ShowError widens the banner and then shows the message, or shrinks it and then
 * hides the text.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class SignUpMenuUIView : UIBaseView
{
    public InputField inputUserName;
    public InputField inputEmail;
    public InputField inputPassword;
    public InputField inputConfirmPassword;
    public InputField inputYear;
    public InputField inputMonth;
    public InputField inputDay;
    public Button btnCreateAccount;
    public Button btnBack;
    public RectTransform rectErrortPanel;
    public Text txtError;

    #region Overrides
    public override void Init()
    {
        base.Init();
        ResetErrorRect();
        ResetText();
    }

    public override void Clean()
    {
        base.Clean();
        Init();
    }

    #endregion Overrides

    #region Public methods
    public void ShowError(bool show, string errorText)
    {
        // Killing running tweens first lets a new call interrupt a half-finished grow or shrink,
        // so two tweens do not fight over the size.
        rectErrortPanel.DOKill();

        if (show)
        {
            // Collapsing to zero width first makes each shown error grow again from 0 to 830 wide.
            // The text appears only after the 0.2 second grow ends.
            ResetErrorRect();

            rectErrortPanel.gameObject.SetActive(true);
            rectErrortPanel.DOSizeDelta(new Vector2(830f, 55f), 0.2f).OnComplete(() =>
            {
                txtError.gameObject.SetActive(true);
                txtError.text = errorText;
            });
        }
        else
        {
            rectErrortPanel.DOSizeDelta(new Vector2(0f, 55f), 0.2f).OnComplete(() =>
            {
                txtError.gameObject.SetActive(false);
                rectErrortPanel.gameObject.SetActive(true);
            });
        }       
    }

    #endregion Public methods

    #region Private methods

    private void ResetErrorRect()
    {
        rectErrortPanel.sizeDelta = new Vector2(0f, 55f);
        txtError.gameObject.SetActive(false);
        rectErrortPanel.gameObject.SetActive(false);
    }

    private void ResetText()
    {
        inputUserName.text = "";
        inputEmail.text = "";
        inputPassword.text = "";
        inputConfirmPassword.text = "";
        // The birth date fields start at fixed day, month and year values rather than empty.
        inputDay.text = "16";
        inputMonth.text = "8";
        inputYear.text = "2020";
    }
    #endregion Private methods
}

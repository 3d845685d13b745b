/*
 * Login screen view that clears its inputs and hides its error and disclaimer panels on both Init
 * and Clean. Both panels are animated with DOTween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoginMenuUIView : UIBaseView
{
    public InputField inputUserName;
    public InputField inputPassword;
    public Button btnLogin;
    public Button btnSignUp;
    public Button btnDisclaimer;
    public Button btnClose;

    public RectTransform rectDisclaimerPanel;
    public RectTransform rectErrortPanel;
    public Text txtError;

    public override void Init()
    {
        base.Init();
        ResetInputField();
        ResetErrorRect();

        rectDisclaimerPanel.gameObject.SetActive(false);
        rectDisclaimerPanel.localScale = Vector3.zero;
    }

    public override void Clean()
    {
        base.Clean();
        // Calling Init makes cleaning return the view to the same state as first setup.
        Init();
    }

    public void ShowDisclaimer(bool show)
    {
        if (show)
        {
            // The panel is activated before it scales up, and deactivated only after it has scaled
            // down to zero.
            rectDisclaimerPanel.gameObject.SetActive(true);
        }
        rectDisclaimerPanel.DOScale(show ? Vector3.one : Vector3.zero, 0.2f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            if (!show)
            {
                rectDisclaimerPanel.gameObject.SetActive(false);
                rectDisclaimerPanel.localScale = Vector3.zero;
            }
        });
    }

    public void ShowError(bool show, string errorText)
    {
        // Cancelling the pending resize stops an earlier OnComplete from showing or hiding the
        // text after a quick show and hide.
        rectErrortPanel.DOKill();
        if (show)
        {
            ResetErrorRect();
            rectErrortPanel.gameObject.SetActive(true);
            // The panel widens from 0 to 830 at a fixed height of 55, and the error text appears
            // only once the widening is done.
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
                rectErrortPanel.gameObject.SetActive(false);
            });
        }
    }

    private void ResetErrorRect()
    {
        rectErrortPanel.sizeDelta = new Vector2(0f, 55f);
        txtError.gameObject.SetActive(false);
        rectErrortPanel.gameObject.SetActive(false);
    }

    private void ResetInputField()
    {
        inputUserName.text = "";
        inputPassword.text = "";
    }
}

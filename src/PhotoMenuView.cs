/*
 * Photo screen view that holds references to its image, notification and button widgets. It only
 * adds an upload result message.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

public class PhotoMenuView : UIBaseView
{
    public RectTransform rectRawImage;
    public RectTransform rectNotif;
    public Text txtNotif;
    public Button btnTakePhoto;
    public Button btnGallery;
    public Button btnBack;
    public RawImage rawPhotoImage;
    public AspectRatioFitter arfRawImagePhoto;

    public override void Init()
    {
        base.Init();
    }

    public override void Clean()
    {
        base.Clean();
    }

    public void ShowNotification(bool success)
    {
        // Shows one of two fixed messages for the success flag, with true as the second argument
        // to the notification controller.
        NotificationController.Show(success ? "UPLOAD SUCCESSFUL" : "UPLOAD FAILED", true);
    }
}

/*
 * Holds the controls of the video preview screen: the comment list, the comment input, the play,
 * pause, delete and back buttons, and a VideoPlayer with its raw image. Init and Clean add nothing
 * beyond the base fade view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPreviewMenuUIView : UIBaseView
{
    public RectTransform rectCommentListPanel;
    public RectTransform rectCommentContent;
    public RectTransform rectRawImageVideo;

    public Button btnBack;
    public Button btnCloseComment;
    public Button btnSend;
    public Button btnPlay;
    public Button btnPause;
    public Button btnDelete;

    public InputField inputComment;

    public VideoPlayer videoPlayer;
    public AudioSource audioVideo;

    public RawImage rawImageVideo;
    public AspectRatioFitter arfRawImageVideo;

    public override void Init()
    {
        base.Init();
    }

    public override void Clean()
    {
        base.Clean();
    }

    public void ShowCommentPanel(bool show, UnityAction callback = null)
    {
        float scaleIn = 0f;
        float scaleOut = -600f;

        // Showing sets the comment panel's top offset to 600 and hiding sets it to 0, with no
        // tween.
        rectCommentListPanel.offsetMax = new Vector2(rectCommentListPanel.offsetMax.x, show ? -scaleOut : scaleIn);
    }

}

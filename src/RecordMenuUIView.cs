/*
 * Recording screen view that switches between play and stop icons and animates a countdown number.
 * Init and Clean both collapse the countdown to zero scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RecordMenuUIView : UIBaseView
{
	[Header("General")]
	public RectTransform rectRecordPanel;
	public UploadVideoView uploadVideoView;

	[Header("Record UI")]
	public Button btnBack;
	public RawImage rawImgPreview;
	public Image imgRecordFill;
	public Text txtCountDown;
	public Transform transCountDown;
	public AspectRatioFitter arfPreview;
	public Button btnRecord;
	public GameObject iconPlayGO;
	public GameObject iconStopGO;

	public override void Init()
	{
		base.Init();

		// Starting with the play icon shown and the stop icon hidden.
		Play(true);

		transCountDown.localScale = Vector3.zero;
	}

	public override void Clean()
	{
		base.Clean();

		transCountDown.localScale = Vector3.zero;
	}

	public void ShowCountDown(int count, float time = 1f)
	{
		// Restores full opacity at once, since the previous count was faded out.
		txtCountDown.DOFade(1f, 0f);
		transCountDown.localScale = Vector3.zero;
		txtCountDown.text = string.Format("{0}", count);
        // Half of the given time scales the number up and the other half fades it out. With the
        // default of 1, that is 0.5 s each.
        transCountDown.DOScale(Vector3.one, time * 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            txtCountDown.DOFade(0f, time * 0.5f);
        });
	}

	public void Play(bool record)
	{
		// A true value shows the play icon and a false value shows the stop icon, so exactly one
		// of them is active.
		iconPlayGO.SetActive(record);
		iconStopGO.SetActive(!record);
	}
}

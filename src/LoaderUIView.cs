/*
 * Runs a loader by enabling or disabling its animator, with an optional text line that only
 * SetText makes visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderUIView : UIBaseView
{
    public Animator loaderAnimator;
    public Text loaderText;

    public override void Init()
    {
        base.Init();

        ResetLoader();
    }

    public void PlayLoader(bool enable)
    {
        loaderText.gameObject.SetActive(false);
        loaderAnimator.enabled = enable;
    }

    public void SetText(string text)
    {
        loaderText.gameObject.SetActive(true);
        loaderText.text = text;
    }

    public void ResetLoader()
    {
        // PlayLoader already hides the text, so the next line repeats that.
        PlayLoader(false);
        loaderText.gameObject.SetActive(false);
    }
}

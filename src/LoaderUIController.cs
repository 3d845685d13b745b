/*
 * Shows or hides the loading overlay with a 0.2 second fade and can change its message.
 */
using UnityEngine;

public class LoaderUIController : UIBaseController
{
    LoaderUIView loaderUIView;

    protected override void OnStart()
    {
        base.OnStart();
        loaderUIView = baseView as LoaderUIView;
        loaderUIView.Init();
    }

    public void ShowLoader(bool show)
    {
        loaderUIView.PlayLoader(show);
        if (show)
            baseView.Show(null, 0.2f);
        else
            baseView.Hide(null, 0.2f);
    }

    public void ShowLoader(bool show, string text)
    {
        ShowLoader(show);
        // A null or empty text keeps whatever message the view already shows.
        if (!string.IsNullOrEmpty(text))
        {
            loaderUIView.SetText(text);
        }
    }


}

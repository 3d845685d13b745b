/*
 * A view that adds only a toggle for a tutorial object's visibility to the base view's init and
 * clean steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadInfoUIView : UIBaseView
{
    public GameObject tutorialGO;
    public Button buttonSkip;
    
    public override void Init()
    {
        base.Init();
    }

    public override void Clean()
    {
        base.Clean();
    }

    public void ShowTutorial(bool show)
    {
        tutorialGO.SetActive(show);
    }
}

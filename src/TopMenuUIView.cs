/*
 * Top menu view holding a content container and a back button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopMenuUIView : UIBaseView
{
    public RectTransform rectContent;
    public Button btnBack;

    public override void Init()
    {
        base.Init();
    }
}

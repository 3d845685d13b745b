/*
 * Drives a transition overlay: Show activates one of several transition objects and deactivates
 * the rest, while the star helpers reset the star's scale and give stars random colours from
 * starColors.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TransitionUIView : UIBaseView
{
    public GameObject[] transitionGO;

    public Color[] starColors;

    public RectTransform rectStar;
    public Image imageStar;
    public Image blackPanel;
    public Image[] stars;

    public override void Init()
    {
        // Reset Star...
        base.Init();
        ResetTransitionView();
    }

    public void ResetTransitionView()
    {
        rectStar.localScale = Vector2.zero;
    }

    public void SetStarColor()
    {
        // Random.Range with ints excludes its upper bound, so any colour can be picked; starColors
        // must not be empty.
        imageStar.color = starColors[Random.Range(0, starColors.Length)];
    }

    public void SetStarsColor()
    {
        foreach (var item in stars)
        {
            Color color = starColors[Random.Range(0, starColors.Length)];
            // Alpha 0 leaves each star invisible with its new hue until something else raises the
            // alpha.
            color.a = 0;
            item.color = color;
        }
    }

    public void Show(bool show, int index)
    {
        // An index outside the array hides every object.
        for (int i = 0; i < transitionGO.Length; i++)
        {
            if (i == index)
            {
                transitionGO[i].SetActive(show);
            }
            else
            {
                transitionGO[i].SetActive(false);
            }
        }

    }
}

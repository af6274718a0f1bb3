/*
 * When clicked while both tweens have positive amountPerDelta, forwards OnClick to the other
 * button.
 */
using UnityEngine;

public class MutuallyExclusiveMenu : MonoBehaviour
{
    public UITweener MyTween;
    public UITweener OtherTween;
    public GameObject OtherButton;

    public void OnClick()
    {
        if (MyTween.amountPerDelta > 0 && OtherTween.amountPerDelta > 0)
        {
	        OtherButton.SendMessage("OnClick");
        }
    }
}

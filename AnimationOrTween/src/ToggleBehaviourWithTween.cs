/*
 * Each frame, enables one of two behaviours based on the direction the tween plays: forward for
 * positive amountPerDelta, reverse for negative, and no change at zero.
 */
using UnityEngine;

public class ToggleBehaviourWithTween : MonoBehaviour
{
    public UITweener Tween;
    public MonoBehaviour ForwardEnabledBehaviour, ReverseEnabledBehaviour;

    public void Update()
    {
        // Only the forward behaviour's state is checked, so the two are assumed to stay opposite.
        if (Tween.amountPerDelta > 0)
        {
            if (!ForwardEnabledBehaviour.enabled)
            {
                ForwardEnabledBehaviour.enabled = true;
                ReverseEnabledBehaviour.enabled = false;
            }
        }
        else if (Tween.amountPerDelta < 0)
        {
            if (ForwardEnabledBehaviour.enabled)
            {
                ForwardEnabledBehaviour.enabled = false;
                ReverseEnabledBehaviour.enabled = true;
            }
        }
    }
}

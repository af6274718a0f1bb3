/*
 * Polls AnimationCount every frame and calls SetActive only when the target's own active flag
 * disagrees with it, so the target is not re-set every frame.
 */
using UnityEngine;

// Hides this object if the controller's animation list is empty.
public class VisibleIfAnimationsAvailable : MonoBehaviour
{
    #region Properties

    // The AnimationListController this scans for animations to be available.
    public AnimationListController Controller;

    // The GameObject to turn on or off.
    public GameObject Target;

    #endregion

    #region Event Handlers

    public void Update()
    {
        // activeSelf reflects only the target's own flag, not whether its parents are active.
        if (Controller.AnimationCount == 0 && Target.activeSelf)
        {
            Target.SetActive(false);
        }
        else if(Controller.AnimationCount != 0 && !Target.activeSelf)
        {
            Target.SetActive(true);
        }
    }

    #endregion
}

using UnityEngine;

/// <summary>
/// Button click handler that asks the linked controller to play the previous animation.
/// </summary>
public class PrevAnimationButton : MonoBehaviour
{
    #region Properties
    public AnimationListController Controller;
    #endregion

    #region Event Callbacks
    public void OnClick()
    {
        Controller.PlayPrevAnimation();
    }
    #endregion

}

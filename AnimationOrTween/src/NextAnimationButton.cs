using UnityEngine;

/// <summary>
/// Button click handler that asks the linked controller to play the next animation.
/// </summary>
public class NextAnimationButton : MonoBehaviour 
{
    #region Properties
    public AnimationListController Controller;
    #endregion

    #region Event Callbacks
    public void OnClick()
    {
        Controller.PlayNextAnimation();
    }
    #endregion

}

/*
 * Maps the Y-axis popup's two item values to CameraManager.AxisFlip and stores the result on the
 * shared CameraManager instance each time the popup changes.
 */
using UnityEngine;

// Link a popup to determining whether the camera's Y axis is flipped.
public class SetYAxisFromPopup : MonoBehaviour
{
    #region Properties

    public UIPopupList TargetPopup;

    #endregion

    #region Event Handlers

    public void Awake()
    {
        EventDelegate.Add(TargetPopup.onChange, HandleOnChange);
    }

    #endregion

    #region Privates

    private void HandleOnChange()
    {
        GameObject go = UnitySingleton<CameraManager>.Instance.CameraController.gameObject;

        // A value other than these two items leaves YAxisFlipped unchanged.
        switch (TargetPopup.value)
        {
            case "Popup_YAxis_Normal":
                UnitySingleton<CameraManager>.Instance.YAxisFlipped = CameraManager.AxisFlip.Normal;
                break;

            case "Popup_YAxis_Flipped":
                UnitySingleton<CameraManager>.Instance.YAxisFlipped = CameraManager.AxisFlip.Flipped;
                break;
        }
    }

    #endregion
}

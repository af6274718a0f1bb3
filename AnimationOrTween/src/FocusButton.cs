/*
 * Recenters the current camera controller on its last focus point, if a controller exists.
 */
using UnityEngine;

public class FocusButton : MonoBehaviour
{
    public void OnClick()
    {
        var controller = UnitySingleton<CameraManager>.Instance.CameraController;
        if (controller != null)
        {
            controller.Refocus();
        }
    }
}

/*
 * Switches between the orbit and the WASD camera controllers whenever the camera-mode popup
 * changes. Both controllers are fetched from the CameraManager's controller object on the first
 * change and then cached. Each mode enables one controller, shows its help object, and then calls
 * the sensitivity slider's HandleOnChange once the new controller is enabled.
 */
using UnityEngine;

// Link a popup to determining whether to use the mouse orbit camera or the WASD camera.
public class SetCameraModeFromPopup : MonoBehaviour
{
    #region Properties

    public UIPopupList TargetPopup;
    public MouseSensitivitySlider SensitivitySlider;

    public GameObject EditorHelp;
    public GameObject WASDHelp;

    #endregion

    #region Privates

    private EditorCameraController _orbitCam;
    private WASDCameraController _wasdCam;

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

        // The lookup is deferred to the first change rather than done in Awake, so the
        // CameraManager's controller only needs to exist by then.
        if (_orbitCam == null)
        {
            _orbitCam = go.GetComponent<EditorCameraController>();
        }

        if (_wasdCam == null)
        {
            _wasdCam = go.GetComponent<WASDCameraController>();
        }

        // Only these two item values do anything; any other value leaves the controllers and help
        // objects as they are.
        switch (TargetPopup.value)
        {
            case "Popup_CameraMode_Orbit":
                _orbitCam.enabled = true;
                _wasdCam.enabled = false;

                EditorHelp.SetActive(true);
                WASDHelp.SetActive(false);

                // Called after the enabled flags have changed, so the slider handler runs with the
                // chosen controller active.
                SensitivitySlider.HandleOnChange();
                break;

            case "Popup_CameraMode_WASD":
                _orbitCam.enabled = false;
                _wasdCam.enabled = true;

                EditorHelp.SetActive(false);
                WASDHelp.SetActive(true);

                SensitivitySlider.HandleOnChange();
                break;
        }
    }

    #endregion
}

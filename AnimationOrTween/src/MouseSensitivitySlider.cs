/*
 * Scales the current camera controller's mouse sensitivity by the slider value, relative to the
 * sensitivity that controller had when first seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MouseSensitivitySlider : MonoBehaviour
{
    public UISlider Slider;

    Dictionary<DSMODTCameraController, float> _defaultSensitivities = new Dictionary<DSMODTCameraController, float>();

    public void Awake()
    {
        EventDelegate.Add(Slider.onChange, HandleOnChange);
    }

    internal void HandleOnChange()
    {
        var controller = UnitySingleton<CameraManager>.Instance.CameraController;
        // Keeping the base value per controller stops repeated changes compounding: a base of 2
        // with slider 0.5 gives 1, and slider 0 gives 0.02.
        if (!_defaultSensitivities.ContainsKey(controller))
        {
            _defaultSensitivities[controller] = controller.MouseSensitivity;
        }

        // clamp the value so it doesn't reach a negative number
        float sliderValue = Mathf.Max(.01f, Slider.value);
        controller.MouseSensitivity = _defaultSensitivities[controller] * sliderValue;
    }
}

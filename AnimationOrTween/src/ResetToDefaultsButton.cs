/*
 * Puts a chosen set of popups, toggles and sliders back to default values when clicked. Each
 * widget and its default are paired in inspector-edited arrays, and the groups are applied in the
 * order popups, toggles, sliders.
 */
using System;
using UnityEngine;

public class ResetToDefaultsButton : MonoBehaviour
{
    #region Types

    /// <summary>
    /// Marked Serializable so that the widget/value pairs show up as editable array elements in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class PopupEntry
    {
        public UIPopupList Popup;
        public string Value;
    }

    [Serializable]
    public class ToggleEntry
    {
        public UIToggle Toggle;
        public bool Value;
    }

    [Serializable]
    public class SliderEntry
    {
        public UISlider Slider;
        public float Value;
    }

    #endregion

    #region Properties

    public PopupEntry[] Popups;
    public ToggleEntry[] Toggles;
    public SliderEntry[] Sliders;

    #endregion

    #region Event Handlers

    /// <summary>
    /// All three arrays must be assigned, because a null array makes its Length check throw before
    /// the later groups are reset.
    /// </summary>
    public void OnClick()
    {
        for (int i = 0; i < Popups.Length; ++i)
        {
            Popups[i].Popup.value = Popups[i].Value;
        }

        for (int i = 0; i < Toggles.Length; ++i)
        {
            Toggles[i].Toggle.value = Toggles[i].Value;
        }

        for (int i = 0; i < Sliders.Length; ++i)
        {
            Sliders[i].Slider.value = Sliders[i].Value;
        }
    }

    #endregion
}

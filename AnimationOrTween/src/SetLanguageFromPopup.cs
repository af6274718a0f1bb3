/*
 * Passes the popup's value to LanguageManager.SetLanguage on every popup change.
 * PrepareOptionsMenu also calls SetLanguage directly in Awake, so a language is set even if no
 * change event fires.
 */
using UnityEngine;

// Link a popup to determining what translation set to use.
public class SetLanguageFromPopup : MonoBehaviour
{
    #region Components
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
        LanguageManager.SetLanguage(TargetPopup.value);
    }

    #endregion
}

/*
 * Copies Localization.language into the label once at Start, so the label does not follow later
 * language changes.
 */
using UnityEngine;

// When applied to a UILabel, this sets its text to the current selected language on start.
public class SetLabelToLanguageName : MonoBehaviour
{
    #region Components
    public UILabel Label;
    #endregion

    #region Event Handlers

    public void Start()
    {
        Label.text = Localization.language;
    }

    #endregion
}

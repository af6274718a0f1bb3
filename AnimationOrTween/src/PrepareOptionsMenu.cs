/*
 * Restores the option widgets from PlayerPrefs in Awake and writes them all back in OnDestroy, so
 * the settings carry over between sessions. The language is taken first from the
 * ReadCommandLineArgs parameters, then from prefs. Stored values are applied only when the saved
 * version number equals the Version field. Start then puts the options tweener into its resting
 * state.
 */
using System;
using System.Text;
using UnityEngine;


public class PrepareOptionsMenu : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// PlayerPrefs key holding the Version field. Awake and OnDestroy compare it against Version to
    /// decide whether the stored settings still apply.
    /// </summary>
    private const string VersionKey = "Version";
    private const string LanguageKey = "Language";
    private const string MovingLightKey = "MovingLight";
    private const string ClearMeshesKey = "ClearMeshes";

    private const string CameraModeKey = "CameraMode";
    private const string MouseSensitivityKey = "MouseSensitivity";
    private const string YAxisFlippedKey = "YAxisFlipped";

    private const string AllIconsKey = "AllIcons";
    private const string EntityIconsKey = "EntityIcons";
    private const string AudioIconsKey = "AudioIcons";
    private const string ObjectIconsKey = "ObjectIcons";
    private const string LightIconsKey = "LightIcons";
    private const string ParticlesIconsKey = "ParticlesIcons";
    private const string OtherIconsKey = "OtherIcons";

    #endregion

    #region Properties

    #region Components
    public UITweener OptionsTweener;
    public UIPopupList LanguagePopup;
    public UIToggle MovingLightCheckbox;
    public UIToggle ClearMeshesCheckbox;
    
    public UIPopupList CameraModePopup;
    public UISlider MouseSensitivitySlider;
    public UIPopupList YAxisFlippedPopup;

    public UIToggle AllIconsCheckbox;
    public UIToggle EntityIconsCheckbox;
    public UIToggle AudioIconsCheckbox;
    public UIToggle ObjectIconsCheckbox;
    public UIToggle LightIconsCheckbox;
    public UIToggle ParticlesIconsCheckbox;
    public UIToggle OtherIconsCheckbox;

    #endregion
    /// <summary>
    /// Settings schema number. Awake ignores stored prefs unless the saved number equals this one,
    /// and OnDestroy deletes all prefs when they differ. For example, if the saved value is 1 and
    /// Version is raised to 2, the next run loads nothing, and on exit every key is cleared and
    /// then rewritten under 2.
    /// </summary>
    public int Version = 1;

    #endregion

    #region Awake

    public void Awake()
    {
        // Remains empty when neither the command line nor the prefs supply a language, and it is
        // still passed to the popup and to LanguageManager below.
        string defaultLanguage = string.Empty;

        object result = null;
        // FindObjectOfType returns null when the scene has no ReadCommandLineArgs, in which case
        // only the prefs are consulted.
        var readCommands = GameObject.FindObjectOfType<ReadCommandLineArgs>();
        if (readCommands != null 
            && readCommands.Parameters.TryGetValue(LanguageKey, out result)
        )
        {
            // The "as" cast gives null for a non-string parameter, which the IsNullOrEmpty check
            // below treats the same as a missing one.
            defaultLanguage = result as string;
        }

        // On a first run (no version key) or after a version change, this whole block is skipped
        // and the widgets keep their scene defaults.
        if (PlayerPrefs.HasKey(VersionKey) && PlayerPrefs.GetInt(VersionKey) == Version)
        {
            // A language given on the command line takes precedence over the saved one.
            if (string.IsNullOrEmpty(defaultLanguage) && PlayerPrefs.HasKey(LanguageKey))
            {
                defaultLanguage = PlayerPrefs.GetString(LanguageKey);
            }

            // Booleans are stored as ints, and only a stored 1 reads back as true.
            if (PlayerPrefs.HasKey(MovingLightKey)) { MovingLightCheckbox.value = PlayerPrefs.GetInt(MovingLightKey) == 1; }
            if (PlayerPrefs.HasKey(ClearMeshesKey)) { ClearMeshesCheckbox.value = PlayerPrefs.GetInt(ClearMeshesKey) == 1; }
            
            // Popups are stored by their string value, such as "Popup_CameraMode_Orbit", which
            // SetCameraModeFromPopup matches on.
            if (PlayerPrefs.HasKey(CameraModeKey)) { CameraModePopup.value = PlayerPrefs.GetString(CameraModeKey); }
            if (PlayerPrefs.HasKey(MouseSensitivityKey)) { MouseSensitivitySlider.value = PlayerPrefs.GetFloat(MouseSensitivityKey); }
            if (PlayerPrefs.HasKey(YAxisFlippedKey)) { YAxisFlippedPopup.value = PlayerPrefs.GetString(YAxisFlippedKey); }

            if (PlayerPrefs.HasKey(AllIconsKey)) { AllIconsCheckbox.value = PlayerPrefs.GetInt(AllIconsKey) == 1; }
            if (PlayerPrefs.HasKey(EntityIconsKey)) { EntityIconsCheckbox.value = PlayerPrefs.GetInt(EntityIconsKey) == 1; }
            if (PlayerPrefs.HasKey(AudioIconsKey)) { AudioIconsCheckbox.value = PlayerPrefs.GetInt(AudioIconsKey) == 1; }
            if (PlayerPrefs.HasKey(ObjectIconsKey)) { ObjectIconsCheckbox.value = PlayerPrefs.GetInt(ObjectIconsKey) == 1; }
            if (PlayerPrefs.HasKey(LightIconsKey)) { LightIconsCheckbox.value = PlayerPrefs.GetInt(LightIconsKey) == 1; }
            if (PlayerPrefs.HasKey(ParticlesIconsKey)) { ParticlesIconsCheckbox.value = PlayerPrefs.GetInt(ParticlesIconsKey) == 1; }
            if (PlayerPrefs.HasKey(OtherIconsKey)) { OtherIconsCheckbox.value = PlayerPrefs.GetInt(OtherIconsKey) == 1; }
        }

        // Runs whether or not any prefs were loaded, so the popup and the active language always
        // agree after Awake.
        LanguagePopup.value = defaultLanguage;
        LanguageManager.SetLanguage(defaultLanguage);
    }

    public void OnDestroy()
    {
        // Wipes prefs written under another version, so keys from that layout do not linger
        // alongside the new ones.
        if (PlayerPrefs.HasKey(VersionKey) && PlayerPrefs.GetInt(VersionKey) != Version)
        {
            PlayerPrefs.DeleteAll();
        }

        // Every key is written unconditionally, so the next Awake with the same Version finds all
        // of them.
        PlayerPrefs.SetInt(VersionKey, Version);
        PlayerPrefs.SetString(LanguageKey, LanguagePopup.value);
        PlayerPrefs.SetInt(MovingLightKey, MovingLightCheckbox.value ? 1 : 0);
        PlayerPrefs.SetInt(ClearMeshesKey, ClearMeshesCheckbox.value ? 1 : 0);

        PlayerPrefs.SetString(CameraModeKey, CameraModePopup.value);
        PlayerPrefs.SetFloat(MouseSensitivityKey, MouseSensitivitySlider.value);
        PlayerPrefs.SetString(YAxisFlippedKey, YAxisFlippedPopup.value);

        PlayerPrefs.SetInt(AllIconsKey, AllIconsCheckbox.value ? 1 : 0);
        PlayerPrefs.SetInt(EntityIconsKey, EntityIconsCheckbox.value ? 1 : 0);
        PlayerPrefs.SetInt(AudioIconsKey, AudioIconsCheckbox.value ? 1 : 0);
        PlayerPrefs.SetInt(ObjectIconsKey, ObjectIconsCheckbox.value ? 1 : 0);
        PlayerPrefs.SetInt(LightIconsKey, LightIconsCheckbox.value ? 1 : 0);
        PlayerPrefs.SetInt(ParticlesIconsKey, ParticlesIconsCheckbox.value ? 1 : 0);
        PlayerPrefs.SetInt(OtherIconsKey, OtherIconsCheckbox.value ? 1 : 0);
    }

    /// <summary>
    /// Sets the factor to 1, calls Toggle, then resets the factor to 0 and disables the tweener.
    /// This leaves it not animating at startup, with its state already changed by Toggle for the
    /// next use.
    /// </summary>
    public void Start()
    {
        // Ugh. Hack.
        OptionsTweener.tweenFactor = 1f;
        OptionsTweener.Toggle();
        OptionsTweener.tweenFactor = 0f;
        OptionsTweener.enabled = false;
    }

    #endregion

}

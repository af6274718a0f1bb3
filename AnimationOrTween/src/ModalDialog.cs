/*
 * The scene's one modal dialog. It registers itself and hides in Awake (so place it active) and
 * puts a ModalDialogButton on each button. ShowYesNo and ShowOk set the title and message labels,
 * show the fitting buttons and keep the handlers; a click hides the dialog and calls the handler
 * of the clicked button. ClearEventHandlers drops the kept handlers.
 */
using System;
using UnityEngine;

public class ModalDialog : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel MessageLabel;
    public GameObject YesButton;
    public GameObject NoButton;
    public GameObject OkButton;

    private static ModalDialog _instance;
    private static Action _yes;
    private static Action _no;
    private static Action _ok;

    public void Awake()
    {
        _instance = this;
        YesButton.AddComponent<ModalDialogButton>();
        NoButton.AddComponent<ModalDialogButton>();
        OkButton.AddComponent<ModalDialogButton>();
        gameObject.SetActive(false);
    }

    public static void ShowYesNo(string title, string message, Action yes, Action no)
    {
        _yes = yes;
        _no = no;
        Show(title, message, true);
    }

    public static void ShowOk(string title, string message, Action ok)
    {
        _ok = ok;
        Show(title, message, false);
    }

    public static void ClearEventHandlers()
    {
        _yes = null;
        _no = null;
        _ok = null;
    }

    private static void Show(string title, string message, bool yesNo)
    {
        _instance.TitleLabel.text = title;
        _instance.MessageLabel.text = message;
        _instance.YesButton.SetActive(yesNo);
        _instance.NoButton.SetActive(yesNo);
        _instance.OkButton.SetActive(!yesNo);
        _instance.gameObject.SetActive(true);
    }

    internal static void Click(GameObject button)
    {
        Action handler = button == _instance.YesButton ? _yes : button == _instance.NoButton ? _no : _ok;
        _instance.gameObject.SetActive(false);
        if (handler != null)
        {
            handler();
        }
    }
}

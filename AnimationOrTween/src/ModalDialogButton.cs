/*
 * Put on each ModalDialog button by the dialog; forwards the UI toolkit's OnClick to the dialog.
 */
using UnityEngine;

public class ModalDialogButton : MonoBehaviour
{
    public void OnClick()
    {
        ModalDialog.Click(gameObject);
    }
}

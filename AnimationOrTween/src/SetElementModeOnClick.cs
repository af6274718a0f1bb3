/*
 * Sets the workspace element mode to SetToMode when clicked.
 */
using UnityEngine;

public class SetElementModeOnClick : MonoBehaviour
{
    public Workspace.ElementMode SetToMode;

    public void OnClick()
    {
        Workspace.Instance.Mode = SetToMode;
    }
}

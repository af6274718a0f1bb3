/*
 * Hooks the Workspace's OnWorkspaceLoaded event in Awake and sets the main camera's background to
 * TargetColor each time the event fires.
 */
using UnityEngine;

// This is a hack! Gross!! We don't have a better solution yet since the Workspace clears up
// the camera settings when it first loads up.
//
public class SetCameraBGColorAfterLoad : MonoBehaviour
{
    #region Properties
    public Color TargetColor;
    #endregion

    #region Event Handlers

    public void Awake()
    {
        UnitySingleton<Workspace>.Instance.OnWorkspaceLoaded += HandleWorkspaceLoaded;
    }

    private void HandleWorkspaceLoaded()
    {
        // Camera.main must exist at the moment the event fires.
        Camera.main.backgroundColor = TargetColor;
    }
    #endregion
}

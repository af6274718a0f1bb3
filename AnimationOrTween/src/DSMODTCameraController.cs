/*
 * Base for camera controllers: FocusOn stores a focus point, then each subclass's Refocus moves to
 * it.
 */
using UnityEngine;

public abstract class DSMODTCameraController : MonoBehaviour
{
    internal float MouseSensitivity = 1;

    protected Vector3 _lastFocus;

    internal void FocusOn(GameObject target)
    {
        var renderer = target.GetComponentInChildren<SkinnedMeshRenderer>();
        // Uses the first SkinnedMeshRenderer under target, so one must exist there.
        _lastFocus = renderer.bounds.center;

        Refocus();
    }

    internal abstract void Refocus();
}

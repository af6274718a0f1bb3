/*
 * Clones a prefab, moves its first child under parent with the given local position and rotation
 * and unit scale, destroys the clone's root and returns the child.
 */
using UnityEngine;

internal class NGUIToolsExtensions
{
    internal static GameObject InstantiateWithoutRoot(GameObject prefab, Transform parent, Vector3 localPos,
        Quaternion localRot)
    {
        var go = Object.Instantiate(prefab) as GameObject;
        var transform = go.transform.GetChild(0);
        transform.parent = parent;
        transform.localPosition = localPos;
        transform.localRotation = localRot;
        transform.localScale = Vector3.one;
        Object.Destroy(go);
        return transform.gameObject;
    }
}

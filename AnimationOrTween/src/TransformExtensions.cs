/*
 * Returns the first active transform named exactly name, checking current and then its
 * descendants, or null if none matches.
 */
using UnityEngine;

internal static class TransformExtensions
{
    public static Transform FindRecursive(this Transform current, string name)
    {
        Transform ret = null;

        var transforms = current.GetComponentsInChildren<Transform>();
        foreach (var tr in transforms)
        {
            if (tr.name != name) continue;
            ret = tr;
            break;
        }

        return ret;
    }
}

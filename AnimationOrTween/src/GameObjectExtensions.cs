/*
 * Hierarchy helpers that build path strings, pull a prefab's first child out of a clone, and
 * search ancestors for a component.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Recurses up to the root, so a child named Child under Root gives "/Root/Child".
    /// </summary>
    public static string GetPath(this GameObject current)
    {
        return current.transform.parent == null
            ? "/" + current.name
            : current.transform.parent.gameObject.GetPath() + "/" + current.name;
    }

    /// <summary>
    /// The template needs at least one child. That child is reparented, reset in world space and
    /// kept, while the clone's root is destroyed.
    /// </summary>
    public static GameObject InstantiateForUI(GameObject template, Transform parent)
    {
        var instance = Object.Instantiate(template) as GameObject;
        Transform t = instance.transform.GetChild(0).transform;
        t.parent = parent;
        t.position = Vector3.zero;
        t.rotation = Quaternion.identity;
        t.localScale = Vector3.one;
        Object.Destroy(instance);

        return t.gameObject;
    }

    /// <summary>
    /// Starts at the parent, never at current itself, and returns null once past the root.
    /// </summary>
    public static T FirstInAncestor<T>(this GameObject current) where T : Component
    {
        var tParent = current.transform.parent;
        if (tParent == null) return null;

        var candidate = tParent.GetComponent<T>();
        return candidate != null
            ? candidate
            : FirstInAncestor<T>(tParent.gameObject);
    }
}

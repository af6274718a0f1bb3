/*
 * Builds the GameObject's hierarchy path plus the component's full type name.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static string GetPath(this Component component)
    {
        return component.gameObject.GetPath() + "/" + component.GetType().ToString();
    }
}

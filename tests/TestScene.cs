// Finds scene objects by path, as the example's host does (names joined by '/' from a root), and clicks them.
using System.Linq;
using UnityEngine;

namespace Tests;

static class TestScene
{
    public static GameObject Find(string path)
    {
        GameObject found = null;
        foreach (var part in path.Split('/'))
        {
            var level = found == null ? Player.Roots : Enumerable.Range(0, found.transform.childCount).Select(i => found.transform.GetChild(i).gameObject);
            found = level.FirstOrDefault(g => g.name == part) ?? throw new System.ArgumentException("no object at " + path);
        }
        return found;
    }

    // As the UI toolkit delivers a click.
    public static void Click(GameObject go)
    {
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick");
    }
}

/*
 * On Awake, if no data directory is set, destroys every GameObject it finds and loads the scene
 * named LevelName instead.
 */
using UnityEngine;

public class NoEnvironmentCheck : MonoBehaviour
{
    public string LevelName;

    public void Awake()
    {
        if (string.IsNullOrEmpty(Environment.Instance.DarkSoulsDataDir))
        {
            Object[] allGameObjects = FindObjectsOfType(typeof(GameObject));
            foreach (Object o in allGameObjects) DestroyImmediate(o);
            Application.LoadLevel(LevelName);
        }
    }
}

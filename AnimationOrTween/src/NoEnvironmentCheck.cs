using UnityEngine;

public class NoEnvironmentCheck : MonoBehaviour
{
    public string LevelName;

    public void Awake()
    {
        if (string.IsNullOrEmpty(Environment.Instance.DarkSoulsDataDir))
        {
            Object[] arr = FindObjectsOfType(typeof(GameObject));
            foreach (Object o in arr) DestroyImmediate(o);
            Application.LoadLevel(LevelName);
        }
    }
}

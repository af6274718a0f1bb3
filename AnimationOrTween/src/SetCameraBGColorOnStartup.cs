/*
 * Sets the main camera's background colour once, when this object wakes.
 */
using UnityEngine;

public class SetCameraBGColorOnStartup : MonoBehaviour
{

    public Color BackgroundColor;
    public void Awake()
    {
        Camera.main.backgroundColor = BackgroundColor;
    }
}

/*
 * Quits the running application when this object receives an OnClick message.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour
{
    public void OnClick()
    {
        Application.Quit();
    }
}

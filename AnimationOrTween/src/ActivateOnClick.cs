/*
 * On click, sets Target's active state to the SetActive field.
 */
using UnityEngine;

public class ActivateOnClick : MonoBehaviour {

    public GameObject Target;
    public bool SetActive = true;

    public void OnClick()
    {
        Target.SetActive(SetActive);
    }
}

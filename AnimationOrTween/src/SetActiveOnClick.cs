/*
 * Sets Target active or inactive, per Active, when clicked.
 */
using UnityEngine;

public class SetActiveOnClick : MonoBehaviour
{
    public GameObject Target;
    public bool Active;

    public void OnClick()
    {
        Target.SetActive(Active);
    }
}

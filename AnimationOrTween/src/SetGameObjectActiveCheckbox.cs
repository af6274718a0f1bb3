/*
 * After Start subscribes, each checkbox change activates Target to match the checkbox, or its
 * opposite when Invert is set.
 */
using UnityEngine;

public class SetGameObjectActiveCheckbox : MonoBehaviour {

    public UIToggle Checkbox;
    public bool Invert;
    public GameObject Target;

    public void Start()
    {
        EventDelegate.Add(this.Checkbox.onChange, HandleCheckboxChange);
    }

    private void HandleCheckboxChange()
    {
        Target.SetActive(Invert ? !Checkbox.value : Checkbox.value);
    }
}

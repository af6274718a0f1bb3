/*
 * After Start subscribes, each checkbox change enables Target to match the checkbox, or its
 * opposite when Invert is set.
 */
using UnityEngine;

public class SetComponentEnabledCheckbox : MonoBehaviour {

    public UIToggle Checkbox;
    public bool Invert;
    public Behaviour Target;

    public void Start()
    {
        EventDelegate.Add(this.Checkbox.onChange, HandleCheckboxChange);
    }

    private void HandleCheckboxChange()
    {
        Target.enabled = Invert ? !Checkbox.value : Checkbox.value;
    }
}

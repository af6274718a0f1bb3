/*
 * Switches the list populator between maps, characters and objects when the popup selection
 * changes. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class SetActiveElementListOnSelect : MonoBehaviour
{
    public UIPopupList PopupList;
    public EntityListPopulator ListPopulator;

    public void Awake()
    {
        EventDelegate.Add(PopupList.onChange, OnPopupSelectionChange);
    }

    public void OnDestroy()
    {
        EventDelegate.Remove(PopupList.onChange, OnPopupSelectionChange);
    }

    public void OnPopupSelectionChange()
    {
        // The popup value must match one of these keys exactly; any other value leaves the active
        // list and its top index unchanged.
        switch (PopupList.value)
        {
            case "Popup_Display_Maps":
                ListPopulator.SetActiveElementList(EntityListPopulator.ElementListType.Map);
                break;
            case "Popup_Display_Characters":
                ListPopulator.SetActiveElementList(EntityListPopulator.ElementListType.Character);
                break;
            case "Popup_Display_Objects":
                ListPopulator.SetActiveElementList(EntityListPopulator.ElementListType.Object);
                break;
        }
    }
}

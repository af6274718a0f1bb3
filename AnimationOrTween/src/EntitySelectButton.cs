/*
 * Loads a row's element when the row is clicked. If the loaded element has unsaved changes, a
 * yes/no dialog appears first; yes applies them and saves to "Custom Data". Either answer then
 * runs Select, which reports loading, slides the list back, waits, optionally clears dynamic data
 * and selects the element.
 */
using System.Collections;
using UnityEngine;

public class EntitySelectButton : MonoBehaviour
{
	public float DelayBeforeLoad;
	public UILabel NameLabel;

	internal Element Element;
	internal TweenPosition ListTweener;
	internal UIToggle ClearCheckbox;

	public void OnClick()
	{
		if (Workspace.Instance.LoadedElement != null && Workspace.Instance.LoadedElement.IsDirty)
		{
			ModalDialog.ShowYesNo(Localization.Get("Select_SaveChangesTitle"), Localization.Get("Select_SaveChangesMessage"), HandleSaveChanges_Yes, HandleSaveChanges_No);
		}
		else
		{
			StartCoroutine(Select());
		}
	}

	private void HandleSaveChanges_Yes()
	{
		Workspace.Instance.LoadedElement.ApplyChanges();
		Workspace.Instance.LoadedElement.SerializeFiles("Custom Data");
		StartCoroutine(Select());
	}

	private void HandleSaveChanges_No()
	{
		StartCoroutine(Select());
	}

	private IEnumerator Select()
	{
		var msg = Localization.Get("Feedback_Loading");
		Messages.SendFeedback(string.Format(msg, Element.DisplayName));

		ListTweener.PlayReverse();
		// Loading waits DelayBeforeLoad seconds after the list starts playing in reverse.
		yield return new WaitForSeconds(DelayBeforeLoad);

		if (ClearCheckbox.value)
		{
			Workspace.Instance.ClearDynamicData();
		}

		// set properties that are specific to each entry
		global::Element.SelectedElement = this.Element;

		Workspace.Instance.Select(this.Element);
	}
}

/*
 * Each frame, shows the highlight only while this row's element is the selected element. SetActive
 * is called only when the highlight's state must change.
 */
using UnityEngine;

public class HighlightSelectedElementButton : MonoBehaviour
{
    public EntitySelectButton SelectButton;
    public GameObject HighlightObject;

    public void Update()
    {
        if (Element.SelectedElement == SelectButton.Element && !HighlightObject.activeSelf)
        {
            HighlightObject.SetActive(true);
        }
        else if (Element.SelectedElement != SelectButton.Element && HighlightObject.activeSelf)
        {
            HighlightObject.SetActive(false);
        }
    }
}

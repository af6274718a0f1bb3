/*
 * Fills one list row: the element writes its own controls, then the select button keeps the
 * element.
 */
using UnityEngine;

public class EntityHydrator : MonoBehaviour
{
    public UILabel NameLabel;
    public EntitySelectButton SelectButton;

    internal void Hydrate(Element element)
    {
        element.PopuplateControlsOfHydrator(this);
        SelectButton.Element = element;
    }
}

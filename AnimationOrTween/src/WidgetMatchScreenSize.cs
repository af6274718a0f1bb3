/*
 * Sets the widget's width and height to the screen's pixel size whenever either changes. The
 * stored size starts at zero, so the first Update applies it.
 */
using UnityEngine;

public class WidgetMatchScreenSize : MonoBehaviour
{

    public UIWidget Widget;

    private int _prevX, _prevY;

    public void Update()
    {
        bool changed = false;
        if (Screen.width != _prevX)
        {
            _prevX = Screen.width;
            changed = true;
        }
        if (Screen.height != _prevY)
        {
            _prevY = Screen.height;
            changed = true;
        }

        if (changed)
        {
            Widget.width = _prevX;
            Widget.height = _prevY;
        }
    }
}

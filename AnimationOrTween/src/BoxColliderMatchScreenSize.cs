/*
 * Resizes the box collider to the screen's pixel size whenever the width or height changes. The
 * stored size starts at zero, so the first Update applies it.
 */
using UnityEngine;

public class BoxColliderMatchScreenSize : MonoBehaviour
{
    public BoxCollider TargetCollider;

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
            TargetCollider.size = new Vector3(_prevX, _prevY, 1);
        }
    }
}

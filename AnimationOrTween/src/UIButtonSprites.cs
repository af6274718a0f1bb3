/*
 * Swaps the target sprite for hover and press, resizing it pixel-perfect each time, and resets it
 * to Normal whenever this component is enabled.
 */
using UnityEngine;

public class UIButtonSprites : MonoBehaviour {
    public UISprite Target;
    public UIAtlas Atlas;
    public string Normal, Hover, Pressed;

    private bool _isHovered;
    private bool _isPressed;
    public void OnHover(bool isOver)
    {
        if (enabled)
        {
            Target.spriteName = isOver ? Hover : Normal;
            Target.MakePixelPerfect();
        }
    }
    public void OnPress(bool isDown)
    {
        if (enabled)
        {
            // Releasing returns the Normal sprite even while the pointer still hovers.
            Target.spriteName = isDown ? Pressed : Normal;
            Target.MakePixelPerfect();
        }
    }
    public void OnEnable()
    {
        Target.spriteName = Normal;
        Target.MakePixelPerfect();
    }
}

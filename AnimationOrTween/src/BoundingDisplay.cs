/*
 * Grows a Bounds every frame to enclose the bounds of all child skinned mesh renderers, and draws
 * it as a wire cube while the object is selected.
 */
using UnityEngine;

public class BoundingDisplay : MonoBehaviour
{
    #region Properties
    public Color DrawColor = Color.yellow;
    #endregion

    #region Privates
    private SkinnedMeshRenderer[] _renderers;
    private Bounds _bounds;
    #endregion

    #region Event Callbacks
    public void Update()
    {
        if(_renderers == null)
        {
            // Renderers are collected once, on the first Update, so children added later are not
            // included.
            _renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        }

        for(int i = 0; i < _renderers.Length; i++)
        {
            // Encapsulate only ever enlarges _bounds, which starts as a zero-size box at the
            // origin.
            _bounds.Encapsulate(_renderers[i].bounds);
        }
    }

    public void OnDrawGizmosSelected()
    {
        // Nothing is drawn until the first Update has collected the renderers.
        if(_renderers != null)
        {
            Gizmos.color = DrawColor;
            Gizmos.DrawWireCube(_bounds.center, _bounds.size);
        }
    }
    #endregion
}

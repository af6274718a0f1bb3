/*
 * While the object is selected in the editor, draws a blue line from this transform to its parent;
 * a root transform draws nothing.
 */
using UnityEngine;

public class BoneDraw : MonoBehaviour
{
    public void OnDrawGizmosSelected()
    {
        if(transform.parent != null)
        {
            Debug.DrawLine(transform.position, transform.parent.position, Color.blue);
        }
    }
}

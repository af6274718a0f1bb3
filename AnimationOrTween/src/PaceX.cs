/*
 * Moves local X along sin(Time.time * Speed) between -1 and 1, keeping Y and Z.
 */
using UnityEngine;

public class PaceX : MonoBehaviour
{
    public float Speed;
    void FixedUpdate()
    {
        transform.localPosition = new Vector3(Mathf.Sin(Time.time * Speed), 
                                              transform.localPosition.y,
                                              transform.localPosition.z);
    }
}

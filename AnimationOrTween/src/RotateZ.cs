/*
 * Adds Speed degrees about Z every fixed step, so the rate follows the physics timestep.
 */
using UnityEngine;

public class RotateZ : MonoBehaviour
{
    public float Speed;

    void FixedUpdate()
    {
        transform.Rotate(new Vector3(0, 0, Speed));
    }
}

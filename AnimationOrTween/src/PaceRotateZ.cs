/*
 * Swings the local Z angle along a sine wave, for example between -20 and 40 degrees when
 * StartAngle is 10 and Sweep is 30.
 */
using UnityEngine;

public class PaceRotateZ : MonoBehaviour
{
    public float Speed;
    public float StartAngle;
    public float Sweep;

	void FixedUpdate ()
    {
        transform.localRotation = Quaternion.Euler(new Vector3(transform.localEulerAngles.x, 
                                                               transform.localEulerAngles.y, 
                                                               StartAngle + Mathf.Sin(Time.time * Speed) * Sweep));
	}
}

/*
 * Flies the camera freely: while the right button is held and the pointer is off the interface,
 * mouse motion turns it and the camera buttons move a target Transform along the camera's axes.
 * The camera copies the target's position every LateUpdate, so moving the target moves the camera.
 */
using UnityEngine;

// ReSharper disable SuggestVarOrType_Elsewhere

// ReSharper disable once RedundantNameQualifier
public class WASDCameraController : DSMODTCameraController
{
	public Transform Target;

	public float WSpeed = 0.1f;
	public float ASpeed = 0.1f;
	public float SSpeed = 0.1f;
	public float DSpeed = 0.1f;

	public float UpSpeed = 0.1f;
	public float DownSpeed = 0.1f;

	public float IncreaseSpeedMultiplier = 2f;

	public int YMinLimit = -80;
	public int YMaxLimit = 80;

	public void Awake()
	{
		MouseSensitivity = 4;
	}

	public void OnEnable()
	{
		Init();
	}

	internal override void Refocus()
	{
		// Places the camera 5 units from the focus along world -Z, facing the focus.
		Target.position = _lastFocus + Vector3.back * 5;
		transform.position = Target.position;
		transform.LookAt(_lastFocus);
	}

	public void Init()
	{
		if (!Target)
		{
			Target = new GameObject("Camera Target (WASD)").transform;
		}

		// Starting the target at the camera keeps the first LateUpdate from moving it.
		Target.position = transform.position;
	}

	public void LateUpdate()
	{
		Screen.lockCursor = false;

		if (UICamera.hoveredObject == null && Input.GetMouseButton(1))
		{
			Screen.lockCursor = true;

			var horiz = Input.GetAxis("Mouse X") * MouseSensitivity;
			var vert = -Input.GetAxis("Mouse Y") * MouseSensitivity * (int) CameraManager.Instance.YAxisFlipped;
			
			// Clamps the pitch the camera turns to.
			float pitch = transform.localEulerAngles.x > 180 ? transform.localEulerAngles.x - 360 : transform.localEulerAngles.x;
			vert = ClampAngle(pitch + vert, YMinLimit, YMaxLimit) - pitch;
			
			transform.localEulerAngles += new Vector3(vert, horiz, 0);
			

			// The boost button scales every step by IncreaseSpeedMultiplier.
			float multiplier = 1 * (Input.GetButton("Camera Increase Speed") ? IncreaseSpeedMultiplier : 1);

			// Steps are fixed per frame; the else-if makes W win over S, A over D and up over down
			// when both are held.
			if (Input.GetButton("Camera W"))
			{
				Target.position += transform.forward * WSpeed * multiplier;
			}
			else if (Input.GetButton("Camera S"))
			{
				Target.position -= transform.forward * SSpeed * multiplier;
			}

			if (Input.GetButton("Camera A"))
			{
				Target.position -= transform.right * ASpeed * multiplier;
			}
			else if (Input.GetButton("Camera D"))
			{
				Target.position += transform.right * DSpeed * multiplier;
			}

			if (Input.GetButton("Camera Up"))
			{
				Target.position += transform.up * UpSpeed * multiplier;
			}
			else if (Input.GetButton("Camera Down"))
			{
				Target.position -= transform.up * DownSpeed * multiplier;
			}
		}

		// Runs even without input, so the camera always follows the target.
		transform.position = Target.position;
	}

	private static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
		{
			angle += 360F;
		}
		if (angle > 360F)
		{
			angle -= 360F;
		}
		return Mathf.Clamp(angle, min, max);
	}
}

/*
 * Orbits the camera around a target Transform: right drag turns it, middle drag pans the target,
 * and the scroll wheel sets the orbit distance. Each LateUpdate eases rotation and distance toward
 * desired values, then places the camera behind the target. Init must run first so the cached
 * rotation and distance match the camera.
 */
using UnityEngine;

// ReSharper disable SuggestVarOrType_Elsewhere

// ReSharper disable once RedundantNameQualifier
public class EditorCameraController : DSMODTCameraController
{
	public Transform Target;
	public Vector3 targetOffset;
	private float _xDeg;
	private float _yDeg;
	private float _currentDistance;
	private float _desiredDistance;
	private Quaternion _currentRotation;
	private Quaternion _desiredRotation;
	private Quaternion _rotation;
	private Vector3 _position;
	public float WASDSpeed = 0.1f;

	public float Distance = 5f;
	public float MaxDistance = 20;
	public float MinDistance = .6f;
	public int YMinLimit = -80;
	public int YMaxLimit = 80;
	public int ZoomRate = 40;
	public float PanSpeed = 0.3f;
	public float Tightness = 20f;
	public float ZoomDampening = 1;

	/// <summary>
	/// Set at the end of each LateUpdate for the next frame's pan and zoom; it starts at 0, so the
	/// first frame neither pans nor zooms.
	/// </summary>
	private float _dampening;

	public void Awake()
	{
		MouseSensitivity = 16;
	}

	public void OnEnable()
	{
		Init();
	}

	internal override void Refocus()
	{
		Target.position = _lastFocus;
	}

	/// <summary>
	/// Puts the target on the camera's forward ray at its current distance, so orbiting starts
	/// without a jump; a new target starts at the world origin.
	/// </summary>
	public void Init()
	{
		if (!Target)
		{
			Target = new GameObject("Camera Target (Orbit)").transform;
		}

		Distance = Vector3.Distance(transform.position, Target.position);
		Target.position = transform.position + transform.forward * Distance;

		transform.LookAt(Target);

		_currentDistance = Distance;
		_desiredDistance = Distance;

		_position = transform.position;
		_rotation = transform.rotation;
		_currentRotation = transform.rotation;
		_desiredRotation = transform.rotation;

		// Vector3.Angle is unsigned, so starting yaw is never positive and starting pitch never
		// negative.
		_xDeg = -Vector3.Angle(Vector3.right, transform.right);
		_yDeg = Vector3.Angle(Vector3.up, transform.up);
	}

	public void LateUpdate()
	{
		Screen.lockCursor = false;

		if (UICamera.hoveredObject == null)
		{
			if (Input.GetMouseButton(1))
			{
				Screen.lockCursor = true;
				_xDeg += Input.GetAxis("Mouse X") * MouseSensitivity;
				_yDeg -= Input.GetAxis("Mouse Y") * MouseSensitivity * (int) CameraManager.Instance.YAxisFlipped;

				////////OrbitAngle

				//Clamp the vertical axis for the orbit
				_yDeg = ClampAngle(_yDeg, YMinLimit, YMaxLimit);

				// set camera rotation 
				_desiredRotation = Quaternion.Euler(_yDeg, _xDeg, 0);
				_currentRotation = transform.rotation;

				_rotation = Quaternion.Lerp(_currentRotation, _desiredRotation, Time.deltaTime * Tightness);
				transform.rotation = _rotation;
			}
			else if (Input.GetMouseButton(2))
			{
				Screen.lockCursor = true;

				// Aligning the target with the camera makes the self-space Translate follow the
				// camera's right axis.
				Target.rotation = transform.rotation;
				Target.Translate(Vector3.right * -Input.GetAxis("Mouse X") * PanSpeed * _dampening);
				Target.Translate(transform.up * -Input.GetAxis("Mouse Y") * PanSpeed * _dampening, Space.World);
			}

			// affect the desired Zoom distance if we roll the scrollwheel
			float ScrollWheelValue;
			ScrollWheelValue = Input.GetAxis("Mouse ScrollWheel");

			if (ScrollWheelValue != 0f)
			{
				// Example: scroll 0.1, deltaTime 0.02, ZoomRate 40, dampening 0.5 lowers the
				// desired distance by 0.04.
				_desiredDistance -= ScrollWheelValue * Time.deltaTime * ZoomRate * _dampening;

				//clamp the zoom min/max
				_desiredDistance = Mathf.Clamp(_desiredDistance, MinDistance, MaxDistance);
			}
		}

		// For smoothing of the zoom, lerp distance
		_currentDistance = Mathf.Lerp(_currentDistance, _desiredDistance, Time.deltaTime * Tightness);

		// Finally Position

		// calculate position based on the new currentDistance 
		_position = Target.position - (_rotation * Vector3.forward * _currentDistance + targetOffset);
		transform.position = _position;

		// Zoom-based dampening
		_dampening = (_currentDistance / (MaxDistance - MinDistance)) * ZoomDampening;
	}

	/// <summary>
	/// Wraps once by 360 degrees, then clamps: -400 becomes -40, which lies within -80..80.
	/// </summary>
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

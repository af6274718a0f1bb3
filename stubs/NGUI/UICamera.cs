// Stand-in for the UI toolkit's UICamera: only the object under the pointer, which the host sets.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
}

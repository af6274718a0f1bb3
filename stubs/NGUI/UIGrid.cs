// Stand-in for the UI toolkit's UIGrid: lays out its children in one column, hidden ones keeping their place.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;

	// Places each child cellHeight below the previous one, starting at the grid's origin.
	public void Reposition()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			child.localPosition = new Vector3(0f, -cellHeight * i, child.localPosition.z);
		}
	}
}

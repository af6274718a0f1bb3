// Stand-in for the UI toolkit's UIGrid: lays out its active children in one column.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;

	// Places each active child cellHeight below the previous one, starting at the grid's origin.
	public void Reposition()
	{
		int row = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -cellHeight * row++, child.localPosition.z);
		}
	}
}

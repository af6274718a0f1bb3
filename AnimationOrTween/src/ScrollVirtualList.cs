/*
 * Forwards mouse scroll to the nearest ancestor list. The list is cached per Group in a static
 * dictionary shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollVirtualList : MonoBehaviour
{
    public int Group;

    public static Dictionary<int, EntityListPopulator> CachedLists = new Dictionary<int, EntityListPopulator>();

	public void OnScroll(float delta)
	{
		if (delta == 0)
		{
			return;
		}

		EntityListPopulator list;
		// A destroyed cached list compares equal to null in Unity, so the ancestor is looked up
		// again.
		if (!CachedLists.TryGetValue(Group, out list) || list == null)
		{
			list = this.gameObject.FirstInAncestor<EntityListPopulator>();
			CachedLists[Group] = list;
		}

		list.VirtualScroll(delta);
	}
}

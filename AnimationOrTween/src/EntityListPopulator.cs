/*
 * Builds three sorted lists of selectable game files (maps, characters, objects) from the
 * hash-lookup entries once the workspace loads. It then shows one list through a fixed pool of
 * reused row widgets. A top index picks which slice the rows show; mouse scroll, the scrollbar,
 * list switching and language changes all go through SetTopIndex, which rehydrates the rows and
 * keeps the scrollbar in step.
 */
using UnityEngine;
using NGUITools = NGUIToolsExtensions;
using com.ootii.Messages;
using System.Collections.Generic;
using System.IO;
using System;

public class EntityListPopulator : MonoBehaviour
{
	/// <summary>
	/// Number of pooled rows; only this many widgets exist, however long the list is.
	/// </summary>
	private const int _entryCount = 10;
	public GameObject EntityTemplate;
	public TweenPosition ListTweener;
	public UIWidget EntityListBoundaries;
	public UIGrid EntityGrid;
	public UIScrollBar Scrollbar;
	public UIToggle ClearCheckbox;

	/// <summary>
	/// Set while SetTopIndex writes the scrollbar, so the resulting onChange callback does not
	/// recompute the index.
	/// </summary>
	bool _ignoreScrollbar;
	EntityHydrator[] _entryUis;
	/// <summary>
	/// Index into _allElements, an ElementListType cast to int; 0 selects maps.
	/// </summary>
	internal int _activeElementList;
	List<Element>[] _allElements;
	int _topIndex = -1;
	readonly ElementComparer _elementComparer = new ElementComparer();

	internal enum ElementListType { Map, Character, Object }

	internal void SetActiveElementList(ElementListType elementListType)
	{
		// Switching lists always returns to the first row.
		_activeElementList = (int)elementListType;
		SetTopIndex(0);
	}

	public void Awake()
	{
		Workspace.Instance.OnWorkspaceLoaded += HandleWorkspaceLoaded;
	}

	public void Start()
	{
		MessageDispatcher.AddListener("LanguageSet", HandleLanguageSet);
		EventDelegate.Add(Scrollbar.onChange, HandleScrollbarChange);
	}

	public void OnDestroy()
	{
		MessageDispatcher.RemoveListener("LanguageSet", HandleLanguageSet);
	}

	private void HandleLanguageSet(IMessage m)
	{
		for (int j = 0; j < _allElements.Length; j++)
		{
			var elementList = _allElements[j];
			for (int i = 0; i < elementList.Count; i++)
			{
				var element = elementList[i];
				element.DisplayName = Localization.Get(element.FilePath);
			}
		}

		for (int i = 0; i < _allElements.Length; i++)
		{
			_allElements[i].Sort(_elementComparer);
		}

		// Sorting can reorder elements, so the view restarts at the first row.
		SetTopIndex(0);
	}

	private void HandleWorkspaceLoaded()
	{
		// Unsubscribes so the lists and row pool are built only once.
		Workspace.Instance.OnWorkspaceLoaded -= HandleWorkspaceLoaded;

		// 3 elements: maps, characters, objects
		_allElements = new List<Element>[Enum.GetValues(typeof(ElementListType)).Length];
		_allElements[(int)ElementListType.Map] = new List<Element>();
		_allElements[(int)ElementListType.Character] = new List<Element>();
		_allElements[(int)ElementListType.Object] = new List<Element>();

		var entries = Bhd5HashLookup.AllEntries();
		if (entries.Length == 0)
		{
			// With no entries, returns before creating the row pool, so _entryUis stays null.
			return;
		}

		int dummy;
		// Substrings a character or object archive path must contain to be listed; the out values
		// are not used.
		var chrFlverStr = FileLookup.Lookup("chrflver", out dummy);
		int dummy2;
		var objFlverStr = FileLookup.Lookup("objflver", out dummy2);

		for (int i = 0; i < entries.Length; i++)
		{
			var entry = entries[i];

			string ext = Path.GetExtension(entry.Name).ToLower();
			// Maps are listed only when a localized name exists for their path.
			if (ext == ".msb")
			{
				if (!Localization.Exists(entry.Name))
				{
					continue;
				}

				var displayName = Localization.Get(entry.Name);

				var element = new MapElement(entry.Name, displayName);
				_allElements[(int)ElementListType.Map].Add(element);
			}

			if (ext == ".dcx")
			{
				// Takes the inner extension of compressed files, e.g. "c1000.chrbnd.dcx" gives
				// ".chrbnd".
				ext = Path.GetExtension(Path.GetFileNameWithoutExtension(entry.Name));
			}

			switch (ext)
			{
				case ".chrbnd":
					if (entry.Name.Contains(chrFlverStr))
					{
						if (!Localization.Exists(entry.Name))
						{
							// continue moves on to the next entry, skipping files without a
							// localized name.
							continue;
						}

						var displayName = Localization.Get(entry.Name);
						var element = new CharacterElement(entry.Name, displayName);
						_allElements[(int)ElementListType.Character].Add(element);
					}
					break;
				case ".objbnd":
					if (entry.Name.Contains(objFlverStr))
					{
						if (!Localization.Exists(entry.Name))
						{
							continue;
						}

						var displayName = Localization.Get(entry.Name);
						var element = new ObjectElement(entry.Name, displayName);
						_allElements[(int)ElementListType.Object].Add(element);
					}
					break;
			}
		}

		for (int i = 0; i < _allElements.Length; i++)
		{
			_allElements[i].Sort(_elementComparer);
		}

		_entryUis = new EntityHydrator[_entryCount];
		for (int i = 0; i < _entryCount; i++)
		{
			// Each row is created under the grid and given the shared clear checkbox and list
			// tweener it uses on click.
			var entity = NGUITools.InstantiateWithoutRoot(EntityTemplate, EntityGrid.transform, Vector3.zero, Quaternion.identity);
			_entryUis[i] = entity.GetComponent<EntityHydrator>();
			_entryUis[i].SelectButton.ClearCheckbox = ClearCheckbox;
			_entryUis[i].SelectButton.ListTweener = ListTweener;
		}
		SetTopIndex(0);

		EntityGrid.Reposition();
	}

	internal void VirtualScroll(float delta)
	{
		// Negative delta moves one row later, positive one row earlier. The upper bound is element
		// count minus row count, floored at 0: with 25 elements and 10 rows the top index stays in
		// 0..15.
		if (delta < 0)
		{
			var index = Mathf.Clamp(_topIndex + 1, 0, Mathf.Max(0, _allElements[_activeElementList].Count - _entryUis.Length));
			SetTopIndex(index);
		}
		else if (delta > 0)
		{
			var index = Mathf.Clamp(_topIndex - 1, 0, Mathf.Max(0, _allElements[_activeElementList].Count - _entryUis.Length));
			SetTopIndex(index);
		}
	}

	private void SetTopIndex(int index)
	{
		_topIndex = index;
		for (int i = 0; i < _entryUis.Length; i++)
		{
			// Rows past the list's end are hidden: 4 elements leave rows 4 to 9 inactive.
			_entryUis[i].gameObject.SetActive(i < _allElements[_activeElementList].Count);
		}
		for (int i = 0; i < _allElements[_activeElementList].Count && i < _entryUis.Length; i++)
		{
			// Row i shows element topIndex + i, which stays in range while topIndex is at most
			// count minus row count.
			var element = _allElements[_activeElementList][i + _topIndex];
			_entryUis[i].Hydrate(element);
		}

		float percentage;
		if (_entryUis.Length == 0 || _allElements[_activeElementList].Count == 0)
		{
			percentage = 0;
		}
		else
		{
			// Scrollbar position as a fraction of the scroll range: top index 3 with 25 elements
			// and 10 rows gives 3 / 15 = 0.2.
			percentage = (float)_topIndex / (_allElements[_activeElementList].Count - _entryUis.Length);
		}

		_ignoreScrollbar = true;
		Scrollbar.value = percentage;
		_ignoreScrollbar = false;
	}

	private void HandleScrollbarChange()
	{
		if (_allElements == null)
		{
			// Scrollbar changes before the workspace has loaded cannot be mapped to a list.
			throw new InvalidOperationException("UI - Workspace needs to be disabled on startup!");
		}
		if (!_ignoreScrollbar)
		{
			// Inverse of the mapping in SetTopIndex: value 0.5 with 25 elements and 10 rows gives
			// (int)(15 * 0.5) = 7.
			var index = (int)((_allElements[_activeElementList].Count - _entryUis.Length) * Scrollbar.value);
			index = Mathf.Clamp(index, 0, Mathf.Max(0, _allElements[_activeElementList].Count - _entryUis.Length));
			SetTopIndex(index);
		}
	}
}

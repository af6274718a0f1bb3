/*
 * Base class for loadable items: each subclass starts its own load in Select and reports back
 * through the callback, while the base keeps the path, display name, user-data flag and the loaded
 * scene object.
 */
using System;
using UnityEngine;

public abstract class Element
{
    internal static Element SelectedElement;

    private readonly string _filePath;
    private bool _touched;
    protected GameObject _dynamicData;

    internal abstract void Select(Action<Element> elementLoadCompleteCallback);
    internal abstract void ApplyChanges();
    internal abstract void SerializeFiles(string customName);

    protected Element(string path, string displayName)
    {
        _filePath = path;
        DisplayName = displayName;
    }

    internal string FilePath
    {
        get { return _filePath; }
    }

    internal string DisplayName { get; set; }

    internal bool IsUserData { get; set; }

    /// <summary>
    /// Reading this marks the element dirty and assigning it clears the flag, so IsDirty means it
    /// was read since the last assignment.
    /// </summary>
    internal GameObject DynamicData
    {
        get
        {
            _touched = true;
            return _dynamicData;
        }
        set
        {
            _touched = false;
            _dynamicData = value;
        }
    }

    internal bool IsDirty
    {
        get { return _touched; }
    }

    internal virtual void PopuplateControlsOfHydrator(EntityHydrator hydrator)
    {
        hydrator.NameLabel.text = string.Format("{0}", DisplayName);
        hydrator.NameLabel.color = Color.white;
    }
}

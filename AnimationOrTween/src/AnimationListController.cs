/*
 * Fills a dropdown with the keys of a UnityAnimation's Animations collection and keeps a current
 * index in step with the selection. Picking an item, or calling next/previous, parses the selected
 * item back to an int and passes it to SetActiveAnimation. A guard flag keeps the dropdown's own
 * change events from re-entering the handler.
 */
using UnityEngine;

public class AnimationListController : MonoBehaviour
{
    #region Properties
    public UIPopupList AnimationListDropdown;
    #endregion

    #region Privates
    /// <summary>
    /// Becomes true only after PopulateAnimationList finishes with a non-null animation, and Clear
    /// resets it.
    /// </summary>
    internal bool Ready;
    private UnityAnimation _currentAnimation;
    /// <summary>
    /// A value of -1 means no animation is selected.
    /// </summary>
    private int _currentIndex = -1;
    /// <summary>
    /// PlayAnimationIndex sets the dropdown's value, which raises onChange again, so this flag
    /// stops HandleDropdownChange from recursing.
    /// </summary>
    private bool _ignoreDropdownChanges = false;
    public int AnimationCount 
    { 
        get 
        {
            if (_currentAnimation != null)
            {
                return _currentAnimation.Animations.Count;
            }
            else
            {
                return 0;
            }
        }
    }
    #endregion

    #region Helpers

    private void Clear()
    {
        AnimationListDropdown.items.Clear();
        _currentAnimation = null;
        _currentIndex = -1;
        Ready = false;
    }
    #endregion

    #region Public

    internal void PopulateAnimationList(UnityAnimation anim)
    {
        Clear();

        if (anim == null)
        {
            return;
        }

        _currentAnimation = anim;

        foreach (var kvp in anim.Animations)
        {
            // Keys are stored as text and turned back into numbers with int.Parse in
            // PlayAnimationIndex, so every key must print as an integer.
            AnimationListDropdown.items.Add(kvp.Key.ToString());
        }

        // Starts the first animation automatically, which also selects it in the dropdown.
        if (_currentAnimation.Animations.Count > 0)
        {
            PlayAnimationIndex(0);
        }

        Ready = true;
    }
    #endregion

    #region Event Handlers
    public void Awake()
    {
        EventDelegate.Add(AnimationListDropdown.onChange, HandleDropdownChange);
    }

    private void HandleDropdownChange()
    {
        if (!_ignoreDropdownChanges)
        {
            _ignoreDropdownChanges = true;
            // IndexOf looks up the selected value in the item list, so the index lines up with the
            // order in which the keys were added.
            int index = AnimationListDropdown.items.IndexOf(AnimationListDropdown.value);
            PlayAnimationIndex(index);
            _ignoreDropdownChanges = false;
        }
    }

    #endregion

    #region Privates

    private void PlayAnimationIndex(int index)
    {
        if (index == -1 || _currentAnimation.Animations.Count == 0)
        {
            _currentIndex = -1;
            return;
        }

        // The index must fall within items; this line both selects the item and supplies the key
        // that is parsed below.
        AnimationListDropdown.value = AnimationListDropdown.items[index];
        _currentIndex = index;
        _currentAnimation.SetActiveAnimation(int.Parse(AnimationListDropdown.value));
    }

    #endregion

    #region Public Methods
    internal void PlayCurrentAnimation()
    {
        PlayAnimationIndex(_currentIndex);
    }

    internal void PlayNextAnimation()
    {
        if (_currentAnimation.Animations.Count == 0)
        {
            return;
        }

        // Wraps around at the end: with 3 animations, index 2 goes to 0, and -1 goes to 0.
        _currentIndex = (_currentIndex + 1) % _currentAnimation.Animations.Count;
        PlayCurrentAnimation();
    }

    internal void PlayPrevAnimation()
    {
        if (_currentAnimation.Animations.Count == 0)
        {
            return;
        }

        // Wraps around at the start: with 3 animations, index 0 goes to 2.
        _currentIndex--;
        if (_currentIndex < 0)
        {
            _currentIndex = _currentAnimation.Animations.Count - 1;
        }
        PlayCurrentAnimation();
    }

    internal void StopAnimation()
    {
        PlayAnimationIndex(-1);
    }
    #endregion
}

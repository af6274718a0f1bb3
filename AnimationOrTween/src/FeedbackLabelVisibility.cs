/*
 * Slides this object by RelativeMovement when WatchLabel gains text, and back when it empties. The
 * label is polled each frame, and the tween is played only when that state flips.
 */
using UnityEngine;

public class FeedbackLabelVisibility : MonoBehaviour
{
    public Vector3 RelativeMovement;
    public UILabel WatchLabel;

    Vector3 _originalPos;
    bool _active;
    TweenPosition _tween;

    public void Awake()
    {
        _originalPos = transform.localPosition;
    }

    public void Update()
    {
        if (_active && WatchLabel.text == string.Empty)
        {
            Tween(false);
        }
        else if (!_active && WatchLabel.text != string.Empty)
        {
            Tween(true);
        }
    }

    private void Tween(bool forward)
    {
        _active = forward;

        // Created on first use, running from the position captured in Awake to that position plus
        // RelativeMovement over 0.2 seconds.
        if (_tween == null)
        {
            _tween = gameObject.AddComponent<TweenPosition>();
            _tween.duration = .2f;
            _tween.from = _originalPos;
            _tween.to = _originalPos + RelativeMovement;
        }

        _tween.Play(forward);
    }
}

/*
 * Shows "Feedback" message text in a label, flashing it from red to white. The label is cleared
 * once FeedbackTimeout seconds pass without a new message.
 */
using UnityEngine;
using com.ootii.Messages;

public class FeedbackListener : MonoBehaviour
{
    public UILabel Label;
    public float FeedbackTimeout;

    float _lastMessageTime;
    TweenColor _labelTween;

    public void Awake()
    {
        MessageDispatcher.AddListener("Feedback", HandleFeedback);
    }

    public void OnDestroy()
    {
        MessageDispatcher.RemoveListener("Feedback", HandleFeedback);
    }

    public void Update()
    {
        if (Time.time - _lastMessageTime >= FeedbackTimeout)
        {
            Label.text = string.Empty;
        }
    }

    private void HandleFeedback(IMessage m)
    {
        // Payloads that are not strings keep the old text but still restart the timeout and the
        // flash.
        if (m.Data is string)
        {
            Label.text = (string)m.Data;
        }

        _lastMessageTime = Time.time;
        if (_labelTween == null)
        {
            _labelTween = Label.gameObject.AddComponent<TweenColor>();
            _labelTween.duration = .5f;
            _labelTween.from = Color.red;
            _labelTween.to = Color.white;
        }
        // Resetting before playing restarts the flash even if an earlier one is still running.
        _labelTween.ResetToBeginning();
        _labelTween.PlayForward();
    }
}

/*
 * Message type names shared with the ootii dispatcher. SendFeedback broadcasts Feedback with a
 * null sender, the text as data and zero delay.
 */
using UnityEngine;

public static class Messages
{
    public const string Feedback = "Feedback";
    public const string ElementLoaded = "ElementLoaded";
    public const string ElementModeChanged = "ElementModeChanged";
    public const string LanguageSet = "LanguageSet";

    public static void SendFeedback(string text)
    {
        com.ootii.Messages.MessageDispatcher.SendMessage(null, Feedback, text, 0f);
    }
}

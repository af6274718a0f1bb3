/// <summary>
/// Sets the localization language, then broadcasts LanguageSet so that listeners can react.
/// </summary>
public static class LanguageManager
{
    public static void SetLanguage(string languageName)
    {
        Localization.language = languageName;
        com.ootii.Messages.MessageDispatcher.SendMessage(Messages.LanguageSet);
    }
}

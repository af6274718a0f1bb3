/*
 * Reads the first "-lang" argument from the command line, case-insensitively, and stores a display
 * language name in Parameters under "Language".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReadCommandLineArgs : MonoBehaviour
{
    internal const string LanguageParam = "Language";
    internal Dictionary<string, object> Parameters = new Dictionary<string, object>();

    public void Awake()
    {
        var language = "english";

        string[] args = System.Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].ToLower() == "-lang" && i + 1 < args.Length)
            {
                language = args[i + 1].ToLower();
                break;
            }
        }

        // Only "jp" and "en" add an entry; the "english" default and any other value leave
        // Parameters empty.
        switch (language)
        {
            case "jp":
                Parameters[LanguageParam] = "日本語";
                break;
            case "en":
                Parameters[LanguageParam] = "English";
                break;
        }
    }
}

/*
 * Finds the game's data directory at startup. OnEnable tries, in order: the path cached in
 * PlayerPrefs, Steam locations read from the registry, a fixed list of Steam folders, then a fixed
 * list of non-Steam folders. A candidate passes only if every entry of RequiredFiles exists under
 * it or under its DATA subfolder. If none passes, a folder browser lets the user pick one. A
 * confirmed path is stored and the Workspace scene loads; a cancel or a failed pick shows a
 * localized error and quits.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using UnityEngine;

public class InitEnvironment : MonoBehaviour
{
    // UI
    public UILabel ErrorMessageLabel;

    // Data
    private const string DataDir = "DATA"; // Directory which contains the files from the provided list
    private const string SteamSubDir = @"steamapps\common\"; // Subdirectory where most steam games are installed to
    private const string SteamGameDir = @"Dark Souls Prepare to Die Edition\" + DataDir; // Steam directory containing game files
    private const string NonSteamGameDir1 = @"Dark Souls\" + DataDir; // Non-Steam game directory containing game files
    private const string NonSteamGameDir2 = @"NAMCO BANDAI Games\Dark Souls\" + DataDir; // Non-Steam game directory containing game files
    private readonly string[] SteamPaths = // Hard-coded possible Steam directories
    {
        "C:\\Program Files (x86)\\Steam\\",
        "C:\\Program Files\\Steam\\",
        "C:\\Games\\Steam\\",
        "C:\\Steam\\",
        "D:\\Program Files (x86)\\Steam\\",
        "D:\\Program Files\\Steam\\",
        "D:\\Games\\Steam\\",
        "D:\\Steam\\"
    };
    private readonly string[] HardPaths = // Hard-coded possible non-Steam game directories
    {
        "C:\\Program Files (x86)\\",
        "C:\\Program Files\\",
        "C:\\Games\\",
        "C:\\",
        "D:\\Program Files (x86)\\",
        "D:\\Program Files\\",
        "D:\\Games",
        "D:\\"
    };
    public string[] RequiredFiles; // Relative paths to required files to use as sanity-check

    // Hard-coded registry locations
    private const string PP_InstallDir = "DkSInstallDir"; // Playerprefs info, user-set for this game

    // Quit timer
    private float _quitMessageTimerStart;

    public void OnEnable()
    {
        string installDir = string.Empty;

        // Try to find previously-cached location
        installDir = PlayerPrefs.GetString(PP_InstallDir);
        // A cached path is kept only if all required files are still there. PlayerPrefs.GetString
        // yields an empty string when the key was never set.
        if (string.IsNullOrEmpty(DirectoryContainsRequiredFiles(installDir)))
            installDir = string.Empty;

        // Try to find the game's steam registry key and steam's Registry locations
        try
        {
            if (installDir == string.Empty)
            {
                // Each fallback is tried only while the previous one gave null or empty. If all
                // three give null, Path.Combine throws, and the catch leaves installDir empty so
                // the folder scans below still run.
                string ValveSteamRegLocation = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Valve\\Steam", "SteamPath", string.Empty);
                if (string.IsNullOrEmpty(ValveSteamRegLocation))
                    ValveSteamRegLocation = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Valve\\Steam", "InstallPath", string.Empty);
                if (string.IsNullOrEmpty(ValveSteamRegLocation))
                    ValveSteamRegLocation = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Steam App 211420", "InstallLocation", string.Empty);

                installDir = DirectoryOrSubContainsRequiredFiles(ValveSteamRegLocation);
                // If the Steam root itself fails, the game folder under steamapps\common is tried
                // next.
                if (installDir == string.Empty)
                    installDir = DirectoryOrSubContainsRequiredFiles(Path.Combine(ValveSteamRegLocation, SteamSubDir, SteamGameDir));
            }
        }
        catch { installDir = string.Empty; }

        // Check steam/common/<game dir>
        string steampath = Path.Combine(SteamSubDir, SteamGameDir);
        // Each loop stops probing once installDir is non-empty, so the first match in list order
        // wins and the later loops are skipped.
        for (int i = 0; i < SteamPaths.Length; i++)
        {
            if (installDir == string.Empty)
            {
                if (Directory.Exists(SteamPaths[i]))
                {
                    installDir = DirectoryOrSubContainsRequiredFiles(Path.Combine(SteamPaths[i], steampath));
                }
            }
            else break;
        }

        // Check common game dirs
        for (int i = 0; i < HardPaths.Length; i++)
        {
            if (installDir == string.Empty)
            {
                // Roots that do not exist are skipped. Under each root that does, both non-Steam
                // layouts are tried.
                if (Directory.Exists(HardPaths[i]))
                {
                    // Try game directory #1/2
                    installDir = DirectoryOrSubContainsRequiredFiles(Path.Combine(HardPaths[i], NonSteamGameDir1));
                    if (installDir == string.Empty)
                        installDir = DirectoryOrSubContainsRequiredFiles(Path.Combine(HardPaths[i], NonSteamGameDir2));
                }
            }
            else break;
        }

        // Nothing matched. The browser's callbacks decide what happens next, and OnEnable returns
        // without loading anything.
        if (installDir == string.Empty)
        {
            // Didn't find anything with hard-coded paths, so use file browser for manual selection
            FileBrowser.Instance.SetPath(@"C:\");
            FileBrowser.Instance.SendWindowCancelMessage(BrowserWindowCancelled);
            FileBrowser.Instance.OpenFolderWindow(false, FolderSelected);
            FileBrowser.Instance.SetWindowTitle("Select Dark Souls Install Directory");
        }
        else
        {
            Debug.Log(string.Format("Auto-detected install dir: {0}", installDir));
            SetDirectoryNameAndProceed(installDir);
        }
    }

    private void BrowserWindowCancelled()
    {
        FileBrowser.Instance.DontSendWindowCancelMessage();
        QuitError_InstallDirNotFound();
    }

    private void FolderSelected(string pathToFolder)
    {
        // User selected a path
        Debug.Log(string.Format("User selected install dir: {0}", pathToFolder));
        string confirmedPath = DirectoryOrSubContainsRequiredFiles(pathToFolder);
        if (!string.IsNullOrEmpty(confirmedPath))
        {
            // Confirmed install directory
            SetDirectoryNameAndProceed(confirmedPath);
        }
        else QuitError_InstallDirNotFound();
    }

    /// <summary>
    /// Returns path if it holds the required files, else path\DATA if that does, else an empty
    /// string.
    /// </summary>
    private string DirectoryOrSubContainsRequiredFiles(string path)
    {
        string directoryResult = DirectoryContainsRequiredFiles(path);
        if (!string.IsNullOrEmpty(directoryResult)) return directoryResult;
        directoryResult = DirectoryContainsRequiredFiles(Path.Combine(path, DataDir));
        if (!string.IsNullOrEmpty(directoryResult)) return directoryResult;
        return string.Empty;
    }

    /// <summary>
    /// Returns path unchanged when every required file exists under it, otherwise an empty string.
    /// If RequiredFiles is empty, any path passes.
    /// </summary>
    private string DirectoryContainsRequiredFiles(string path)
    {
        string rvalue = path;

        foreach (string f in RequiredFiles)
        {
            if (!File.Exists(Path.Combine(path, f)))
            {
                rvalue = string.Empty;
                break;
            }
        }

        return rvalue;
    }

    private void QuitError_InstallDirNotFound()
    {
        StartCoroutine(QuitWithError(Localization.Get("QuitError_InstallDirNotFound")));
    }

    /// <summary>
    /// Uses real time, so Time.timeScale does not stretch the three-second wait before quitting.
    /// </summary>
    private IEnumerator QuitWithError(string message)
    {
        if (ErrorMessageLabel != null)
            ErrorMessageLabel.text = message;

        Debug.LogError(message);

        _quitMessageTimerStart = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - _quitMessageTimerStart < 3f)
        {
            yield return null;
        }

        Application.Quit();
    }

    /// <summary>
    /// The directory must be set in Environment before Workspace loads. FileLookup copies it on
    /// first use, and NoEnvironmentCheck switches scenes when it is empty.
    /// </summary>
    private void SetDirectoryNameAndProceed(string confirmedPath)
    {
        Environment.Instance.DarkSoulsDataDir = confirmedPath;
        PlayerPrefs.SetString(PP_InstallDir, Environment.Instance.DarkSoulsDataDir);
        // Additive loading keeps this scene's objects alive alongside Workspace.
        Application.LoadLevelAdditiveAsync("Workspace");
    }
}

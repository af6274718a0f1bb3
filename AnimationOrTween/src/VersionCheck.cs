/*
 * Checks a server for a different build before handing control to another component. Awake
 * requests the version string, and Update polls the requests each frame. On a mismatch it fetches
 * a changelog and a download location, asks whether to update, then downloads the file into the
 * temp folder and shows it in Explorer. Every other outcome, including an exception in Awake or
 * Update, ends in Finish. Finish hides DisableOnComplete, disables this component and enables
 * EnableOnComplete.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class VersionCheck : MonoBehaviour
{
    public string CurrentVersion;
    public string VersionUrl;
    public string ChangelogUrl;
    public string UpdateLocationUrl;

    public GameObject[] ShowForChangelog;
    public UILabel Changelog;

    public GameObject[] DisableOnComplete;
    public MonoBehaviour EnableOnComplete;

    public UIProgressBar LoadingBar;

    public GameObject[] ShowOnDownloadComplete;

    /// <summary>
    /// Each Done flag makes its completion branch run only once. Each WWW field stays null until
    /// its request is started.
    /// </summary>
    private bool _versionDone;
    private WWW _version;
    private bool _changelogDone;
    private WWW _changelog;
    private bool _updateLocationDone;
    private WWW _updateLocation;
    private bool _updateFileDone;
    private WWW _updateFile;

    public void Awake()
    {
        try
        {
            _version = new WWW(VersionUrl);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            Finish();
        }
    }

    public void Update()
    {
        try
        {
            // The changelog is handled apart from the chain below and only reveals extra UI. Its
            // failure does not stop the update flow.
            if (!_changelogDone && _changelog != null && _changelog.isDone)
            {
                _changelogDone = true;

                if (string.IsNullOrEmpty(_changelog.error))
                {
                    Changelog.text = _changelog.text;

                    for (int i = 0; i < ShowForChangelog.Length; i++)
                    {
                        ShowForChangelog[i].SetActive(true);
                    }
                }
                else
                {
                    Debug.LogWarning("Unable to retrieve changelog");
                }
            }

            // The version, location and file branches form an else-if chain, so at most one of
            // them advances per frame. The location is handled no earlier than the frame after the
            // version.
            if (!_versionDone && _version.isDone)
            {
                _versionDone = true;
                Debug.Log(string.Format("Local Version {0}", CurrentVersion));
                if (string.IsNullOrEmpty(_version.error))
                {
                    string serverVersion = _version.text;
                    Debug.Log(string.Format("Server Version: {0}", serverVersion));
                    // This is an exact string comparison, so any difference from CurrentVersion
                    // starts the update path, not only a higher number.
                    if (serverVersion != CurrentVersion)
                    {
                        _changelog = new WWW(ChangelogUrl);
                        _updateLocation = new WWW(UpdateLocationUrl);
                    }
                    else
                    {
                        Finish();
                    }
                }
                else
                {
                    Debug.LogWarning("Cannot query server version");
                    Finish();
                }
            }
            else if (!_updateLocationDone && _updateLocation != null && _updateLocation.isDone)
            {
                _updateLocationDone = true;

                if (string.IsNullOrEmpty(_updateLocation.error))
                {
                    string updateLocationStr = _updateLocation.text;
                    Debug.Log(string.Format("Update Location: {0}", updateLocationStr));
                    ModalDialog.ShowYesNo(
                        Localization.Get("Update_UpdateDetectedTitle"),
                        Localization.Get("Update_UpdateDetectedMessage"),
                        HandleUpdateYes, HandleUpdateNo);
                }
                else
                {
                    Debug.LogWarning("DSMODT out of date, but cannot query update location");
                    Finish();
                }
            }
            else if (!_updateFileDone && _updateFile != null)
            {
                if (!_updateFile.isDone)
                {
                    LoadingBar.value = _updateFile.progress;
                }
                else
                {
                    _updateFileDone = true;

                    if (string.IsNullOrEmpty(_updateFile.error))
                    {
                        // The file name is the last segment of the update location text.
                        string fileName = System.IO.Path.GetFileName(_updateLocation.text);
                        string targetPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
                        string tempFileNameOnly = WWW.UnEscapeURL(System.IO.Path.GetFileNameWithoutExtension(fileName));
                        string extension = System.IO.Path.GetExtension(fileName);

                        // Picks a name not yet in the temp folder. If patch.zip exists, it tries
                        // patch(1).zip, then patch(2).zip, and so on.
                        int tryCount = 1;
                        while (System.IO.File.Exists(targetPath))
                        {
                            targetPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), tempFileNameOnly + "(" + tryCount + ")" + extension);
                            tryCount++;
                        }

                        // CreateNew throws if the file already exists. The catch below then logs
                        // the exception and calls Finish.
                        using (System.IO.FileStream stream = new System.IO.FileStream(targetPath, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write))
                        {
                            stream.Write(_updateFile.bytes, 0, _updateFile.bytes.Length);
                        }
                        // Finish is not called on this path, so this component stays enabled once
                        // the download completes.
                        Process.Start("explorer.exe", "/select," + targetPath);
                        DownloadComplete();
                    }
                    else
                    {
                        ModalDialog.ShowOk(
                            Localization.Get("Update_UpdateErrorTitle"),
                            Localization.Get("Update_UpdateErrorMessage"),
                            HandleDownloadFailedOk);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            Finish();
        }
    }

    /// <summary>
    /// Starts the download; the file branch in Update picks it up on later frames.
    /// </summary>
    private void HandleUpdateYes()
    {
        ModalDialog.ClearEventHandlers();
        Debug.Log(string.Format("Downloading update from {0}", _updateLocation.text));
        LoadingBar.gameObject.SetActive(true);
        string downloadUrl = System.Uri.EscapeUriString(_updateLocation.text);
        _updateFile = new WWW(downloadUrl);
    }

    private void HandleUpdateNo()
    {
        ModalDialog.ClearEventHandlers();
        Finish();
    }

    private void HandleDownloadFailedOk()
    {
        ModalDialog.ClearEventHandlers();
        Finish();
    }

    private void DownloadComplete()
    {
        for (int i = 0; i < ShowOnDownloadComplete.Length; i++)
        {
            ShowOnDownloadComplete[i].SetActive(true);
        }
    }

    /// <summary>
    /// Ends the check: with this component disabled, Update stops running and EnableOnComplete
    /// takes over.
    /// </summary>
    internal void Finish()
    {
        for (int i = 0; i < DisableOnComplete.Length; i++)
        {
            DisableOnComplete[i].SetActive(false);
        }
        enabled = false;
        EnableOnComplete.enabled = true;
    }
}

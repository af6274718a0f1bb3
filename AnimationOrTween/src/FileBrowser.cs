using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A file browser for Unity.
/// </summary>
class FileBrowser : MonoBehaviour
{
    /// <summary>
    /// <para>Switch to interrupt string character input in file name box</para>
    /// <para>Only characters set in IllegalChars will be prevented from input</para>
    /// </summary>
    public bool PreventIllegalCharInput = true;
    /// <summary>
    /// <para>List of excluded characters in file name box</para>
    /// <para>The file browser will also check that the input does not match invalid file chars.</para>
    /// </summary>
    public string IllegalChars = "\\/|:<>?\"+[]";
    /// <summary>
    /// <para>Switch to filter files</para>
    /// <para>If true, then only files with extensions will appear in the file list</para>
    /// </summary>
    public bool FilterFiles = false;
    /// <summary>
    /// <para>Valid extensions for the file list.</para>
    /// <para>Only used when filterFiles is true.</para>
    /// <para>If filterFileExtensions consists of {".xyz", ".abc"}, then only files with the "xyz" or "abc" extensions will be shown.</para>
    /// </summary>
    public string[] FilterFileExtensions;
    /// <summary>
    /// <para>Switch to automatically add an extension to file names.</para>
    /// <para>This is used only when saving files.</para>
    /// <para>If true, then the added extension defined in addedExtension will be added the end of the filename in the file box.</para>
    /// <para>
    /// For example is this is true, and addedExtension is ".xyz", then typing "hello" in the filebox, then choosing "Save" will save "hello.xyz".
    /// </para>
    /// </summary>
    public bool AutoAddExtension = false;
    /// <summary>
    /// <para>The added file extension that is appended to filenames.</para>
    /// <para>Used only when autoAddExtension is true.</para>
    /// <para>
    /// Note: The extension must start with a ".", ie ".xyz" is valid, "xyz" is not.
    /// If the extension does not start with a ".", one will be automatically added.
    /// </para>
    /// </summary>
    public string AddedExtension;
    /// <summary>
    /// <para>Switch to allow window resizing</para>
    /// </summary>
    public bool AllowWindowResize = true;
    /// <summary>
    /// <para>Switch to allow window dragging (ie, moving the window by dragging it)</para>
    /// </summary>
    public bool AllowWindowDrag = true;
    /// <summary>
    /// The window ID used for the file window.
    /// </summary>
    public int FileWindowID = 50;
    /// <summary>
    /// The window ID used for the message window.
    /// </summary>
    public int MessageWindowID = 51;
    /// <summary>
    /// Double click time in seconds to select a file to open / save /select
    /// </summary>
    public float DoubleClickTime = 0.5f;
    /// <summary>
    /// Switch to indicate whether or not to show the file window centered on the screen when it opens.
    /// </summary>
    public bool ShowWindowCentered = true;
    /// <summary>
    /// The default position and size of the window.
    /// </summary>
    public Rect DefaultFileWindowRect = new Rect(400, 150, 500, 600);
    /// <summary>
    /// The minimum width allowed for the file window.
    /// </summary>
    public int MinWindowWidth = 435;
    /// <summary>
    /// The minimum height allowed for the file window.
    /// </summary>
    public int MinWindowHeight = 300;
    /// <summary>
    /// The size of the message window.
    /// </summary>
    public Vector2 MessageWindowSize = new Vector2(400, 160);
    /// <summary>
    /// The position of the path selection popup list.
    /// </summary>
    public Rect PopupRect = new Rect(0, 0, 350, 33);
    /// <summary>
    /// Switch to show board and folder signs
    /// </summary>
    public bool UseFilterButton = false;
    /// <summary>
    /// The size of the buttons.
    /// </summary>
    public Vector2 ButtonSize = new Vector2(72, 35);
    /// <summary>
    /// The GUISkin used for the file explorer.
    /// </summary>
    /// <remarks>
    /// It's important that it's a serialized field so it's remembered when reset to null.
    /// When it's not remembered the program generates a large amount of "Recursion too deep" spam.
    /// </remarks>
    public GUISkin GuiSkin;
    /// <summary>
    /// Switch to show the drives that the user can select (like the "My Computer" window).
    /// </summary>
    public bool ShowVolumes = false;
    /// <summary>
    /// The top left offset of the file window.
    /// </summary>
    public int FileWindowInset;
    /// <summary>
    /// The texture that is rendered behind a selected file or folder / drive.
    /// </summary>
    public Texture HighlightTexture;
    /// <summary>
    /// The offset of the tab label from the window frame
    /// </summary>
    public Vector2 WindowTabOffset = new Vector2(0, 3);
    /// <summary>
    /// The texture rendered behind the window that the user interacts with to select files, folders, and drives.
    /// </summary>
    public Texture WindowTab;
    /// <summary>
    /// The texture rendered behind the message window.
    /// </summary>
    public Texture MessageWindowTexture;
    /// <summary>
    /// The texture used in the drive list to indicate a selectable drive.
    /// </summary>
    public Texture DriveIcon;
    /// <summary>
    /// The texture used in the file and folder list to indicate a folder.
    /// </summary>
    public Texture FolderIcon;
    /// <summary>
    /// The texture used in the file and folder list to indicate a file.
    /// </summary>
    public Texture FileIcon;
    /// <summary>
    /// The GUI depth (or z value) of the file window.
    /// </summary>
    public int GuiDepth = -1;
    /// <summary>
    /// The color of the text when selected (highlighted).
    /// </summary>
    public Color HighlightTextColor = Color.black;
    /// <summary>
    /// Switch to send a message to a function after the FileBrowser window has been closed.
    /// </summary>
    bool _sendCloseMessage = false;
    /// <summary>
    /// The function to call after the FileBrowser window has been closed, if sendCloseMessage is true.
    /// </summary>
    System.Action _closeWindowFunction;
    /// <summary>
    /// Switch to send a message to a function when the user does not choose a file / folder.
    /// </summary>
    bool _sendCancelMessage = false;
    /// <summary>
    /// The function to call after the FileBrowser window has been closed without a file / folder being selected.
    /// </summary>
    System.Action _cancelWindowFunction;
    /// <summary>
    /// Switch to send a message to a function after the window has been moved or resized.
    /// </summary>
    bool _sendChangeMessage = false;
    /// <summary>
    /// The function to call after the window has been moved or resized.
    /// </summary>
    System.Action _changeWindowFunction;
    /// <summary>
    /// Stores the rect of the file window before resizing or dragging occurs.
    /// </summary>
    Rect _lastRect;
    /// <summary>
    /// The singleton instance of the FileBrowser.
    /// </summary>
    public static FileBrowser Instance;
    int _selectedDriveNumber = -1;
    int _selectedFileNumber = -1;
    int _oldSelectedFileNumber = -1;
    bool _frameDone = true;
    int _keyboardControlID;
    int _windowOpenedCounter = 0;
    /// <summary>
    /// The default GUI skin.  Stored so it can be set back when rendering is done.
    /// </summary>
    GUISkin _defaultSkin;
    Vector2 _driveScrollPos;
    Vector2 _scrollPos;
    Rect _textFieldRect;
    Rect _fileBoxRect;
    Rect _fileAreaRect;
    Rect _driveBoxRect;
    Rect _driveAreaRect;
    Rect _driveViewRect;
    Rect _viewRect;
    List<string> _dirList;
    List<string> _fileList;
    GUIContent[] _pathList;
    GUIContent[] _drives;
    GUIContent[] _fileDisplayList;
    GUIStyle _scrollViewStyle;
    GUIStyle _scrollViewStyleSelected;
    GUIStyle _popupListStyle;
    GUIStyle _popupButtonStyle;
    GUIStyle _popupBoxStyle;
    GUIStyle _messageWindowStyle;
    int _bottomAreaSpace;
    int _xIndent;
    int _yIndent;
    int _scrollbarWidth;
    int _buttonPositionX;
    int _buttonPositionY;
    int _windowOffset;
    int _selectedPath = -1;
    string _filePath;
    string _fileName;
    char _pathChar = '/';
    bool _showPopup;
    bool _fileWindowOpen;
    /// <summary>
    /// The size and position of the file window.
    /// </summary>
    Rect _fileWindowRect;
    string _windowTitle;
    /// <summary>
    /// The title for the message window.
    /// </summary>
    string _messageWindowTitle;
    FileType _fileType;
    enum FileType
    {
        Open,
        Save,
        Folder
    }
    /// <summary>
    /// The type of window to display.
    /// </summary>
    MessageWindowType _messageWindowType;
    enum MessageWindowType
    {
        Error,
        Confirm
    }
    /// <summary>
    /// Text to show on the button in the message window.
    /// </summary>
    string _button1Text;
    /// <summary>
    /// Text to show on the confirm button in the confirm message window.
    /// </summary>
    string _button2Text;
    string _message;
    bool _handleClicked;
    Vector3 _clickedPosition;
    bool _driveDoubleClicked;
    bool _doubleClicked;
    // For drag-resizing implementation
    Rect _originalWindowRect;
    Vector3 _mousePos;
    float _driveLinePixelHeight;
    float _linePixelHeight;
    bool _selectFileInProgress;
    bool _showFiles;
    bool _showMessageWindow;
    Rect _messageWindowRect;
    bool _messageWindowDelay;
    bool _confirm = true;
    System.Action<string> _selectionFunction;

    /// <summary>
    /// The text used for the title bar of the file window.
    /// </summary>
    string[] _fileWindowTitles = new string[] { "Open file", "Save file", "Select folder" };

    /// <summary>
    /// The text used on the select button.
    /// </summary>
    string[] _selectButtonText = new string[] { "Open", "Save", "Select" };

    public void Awake()
    {
        enabled = false;
        if (GuiSkin == null)
        {
            Debug.LogError("FileBrowser GUI skin missing");
            return;
        }
        if (Instance != null)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);

        SetDefaultPath();
        _fileWindowRect = DefaultFileWindowRect;
        _fileWindowRect.x = Mathf.Min(_fileWindowRect.x, Screen.width - _fileWindowRect.width);

        try
        {
            _scrollViewStyle = GuiSkin.GetStyle("listScrollview");
        }
        catch
        {
            Debug.LogError("The GUISkin for FileBrowser must contain a style called \"listScrollview\"");
            return;
        }
        _scrollViewStyleSelected = new GUIStyle(_scrollViewStyle);
        _scrollViewStyleSelected.normal.background = HighlightTexture as Texture2D;
        _scrollViewStyleSelected.normal.textColor = HighlightTextColor;

        try
        {
            _popupListStyle = GuiSkin.GetStyle("popupList");
        }
        catch
        {
            Debug.LogError("The GUISkin for FileBrowser must contain a style called \"_popupList\"");
            return;
        }
        try
        {
            _popupButtonStyle = GuiSkin.GetStyle("popupButton");
        }
        catch
        {
            Debug.LogError("The GUISkin for FileBrowser must contain a style called \"popupButton\"");
            return;
        }
        try
        {
            _popupBoxStyle = GuiSkin.GetStyle("popupBox");
        }
        catch
        {
            Debug.LogError("The GUISkin for FileBrowser must contain a style called \"popupBox\"");
            return;
        }

        _messageWindowStyle = new GUIStyle(GuiSkin.window);
        _messageWindowStyle.normal.background = MessageWindowTexture as Texture2D;
        _messageWindowStyle.onHover.background = MessageWindowTexture as Texture2D;

        SetupExtensions();

        if (AutoAddExtension && !AddedExtension.StartsWith("."))
        {
            AddedExtension = "." + AddedExtension;
        }

        _windowOffset = GuiSkin.GetStyle("window").padding.top;

        PopupRect.x += FileWindowInset;
        PopupRect.y += FileWindowInset + _windowOffset;
        _xIndent = GuiSkin.GetStyle("box").padding.left;
        _yIndent = GuiSkin.GetStyle("box").padding.top;
        _linePixelHeight = _scrollViewStyle.CalcHeight(new GUIContent(" ", FolderIcon), 1);
        _driveLinePixelHeight = _scrollViewStyle.CalcHeight(new GUIContent(" ", DriveIcon), 1);

        // setup drives
        string[] drives = Directory.GetLogicalDrives();
        _drives = new GUIContent[drives.Length];
        for (int i = 0; i < drives.Length; i++)
        {
            _drives[i] = new GUIContent(drives[i].Substring(0, drives[i].Length - 1), DriveIcon);
        }
    }

    /// <summary>
    /// Sets the file extensions to use in the file list.
    /// </summary>
    /// <param name='extensions'>
    /// <para>Extensions.</para>
    /// <para>Can include or or omit "." (ie, "xyz" and ".xyz" both work).</para>
    /// <code>
    /// FileBrowser.Instance.SetFileExtensions(new string[]{"png", "jpg", "bmp", "gif"});
    /// FileBrowser.Instance.SetFileExtensions(new string[]{".png", ".jpg", ".bmp", ".gif"});
    /// </code>
    /// </param>
    public void SetFileExtensions(string[] extensions)
    {
        FilterFileExtensions = extensions;
        if (extensions == null || extensions.Length == 0)
        {
            FilterFiles = false;
        }
        else
        {
            FilterFiles = true;
        }
        SetupExtensions();
    }

    /// <summary>
    /// Sets up the file extensions by pre-pending a "." to them if required.
    /// </summary>
    void SetupExtensions()
    {
        if (FilterFileExtensions == null)
        {
            return;
        }
        for (int i = 0; i < FilterFileExtensions.Length; i++)
        {
            string extension = FilterFileExtensions[i];
            if (!extension.StartsWith("."))
            {
                FilterFileExtensions[i] = "." + extension;
            }
        }
    }

    /// <summary>
    /// Sets the default file path to Application.dataPath (removing the /Assets directory.
    /// </summary>
    void SetDefaultPath()
    {
        _pathChar = Path.DirectorySeparatorChar;
        _filePath = Application.dataPath;
        _filePath = _filePath.Replace('/', _pathChar);
        _filePath = _filePath.Substring(0, _filePath.LastIndexOf(_pathChar)) + _pathChar;
    }

    /// <summary>
    /// Gets whether the file window is open.
    /// </summary>
    /// <returns>
    /// True if opened, false if closed.
    /// </returns>
    public bool GetFileWindowOpen()
    {
        return _fileWindowOpen;
    }

    /// <summary>
    /// Gets the dimensions of the FileWindow.
    /// </summary>
    /// <returns>
    /// The file window rect.
    /// </returns>
    public Rect GetFileWindowRect()
    {
        return _fileWindowRect;
    }

    /// <summary>
    /// Updates all rectangles used in the file browser.
    /// </summary>
    void UpdateRects()
    {
        _fileBoxRect.width = _fileWindowRect.width - FileWindowInset * 2
                             - (ShowVolumes ? _driveBoxRect.width + 15 : 0);
        _fileBoxRect.height = _fileWindowRect.height - _fileBoxRect.y - _bottomAreaSpace;

        _fileAreaRect.width = _fileBoxRect.width - _xIndent * 2;
        _fileAreaRect.height = _fileBoxRect.height - _yIndent * 2;
        _viewRect = new Rect(
            _fileAreaRect.x, _fileAreaRect.y, _fileAreaRect.width - (_scrollbarWidth + _xIndent), _fileDisplayList.Length * _linePixelHeight);

        _driveBoxRect.height = _fileBoxRect.height;
        _driveAreaRect.width = _driveBoxRect.width - _xIndent * 2;
        _driveAreaRect.height = _fileAreaRect.height;
        _driveViewRect = new Rect(
            _driveAreaRect.x, _driveAreaRect.y, _driveAreaRect.width - (_scrollbarWidth + _xIndent), _drives.Length * _driveLinePixelHeight);
    }

    /// <summary>
    /// Draws the GUI components of the FileBrowser.
    /// </summary>
    public void OnGUI()
    {
        _defaultSkin = GUI.skin;
        GUI.skin = GuiSkin;
        GUI.depth = GuiDepth;
        _fileWindowRect = GUI.Window(FileWindowID, _fileWindowRect, DrawFileWindow, _windowTitle);
        if (!_showMessageWindow)
        {
            GUI.FocusWindow(FileWindowID);
        }
        else if (!_messageWindowDelay || !_messageWindowRect.Contains(Event.current.mousePosition))
        {
            GUI.Window(MessageWindowID, _messageWindowRect, MessageWindow, _messageWindowTitle, _messageWindowStyle);
            GUI.BringWindowToFront(MessageWindowID);
        }
        _messageWindowDelay = false;
        if (_sendChangeMessage && Event.current.type == EventType.Repaint)
        {
            if (_lastRect != _fileWindowRect && _changeWindowFunction != null)
            {
                _changeWindowFunction();
            }
            _lastRect = _fileWindowRect;
        }
        GUI.skin = _defaultSkin;
    }

    /// <summary>
    /// Draws the FileBrowser window.
    /// </summary>
    /// <param name='windowID'>
    /// Not used, but required as it's a GUI.WindowFunction.
    /// </param>
    void DrawFileWindow(int windowID)
    {
        _mousePos = Event.current.mousePosition;
        // drives window
        Rect itemRect;
        if (ShowVolumes)
        {
            GUI.SetNextControlName("DriveArea");
            GUI.Box(_driveBoxRect, string.Empty);
            _driveScrollPos = GUI.BeginScrollView(_driveAreaRect, _driveScrollPos, _driveViewRect);
            itemRect = new Rect(_driveAreaRect.x, _driveAreaRect.y, 9999, _driveLinePixelHeight);

            for (int i = 0; i < _drives.Length; i++)
            {
                if (GUI.Button(itemRect, _drives[i], i == _selectedDriveNumber ? _scrollViewStyleSelected : _scrollViewStyle) && _frameDone)
                {
                    GUI.FocusControl("DriveArea");
                    _selectedDriveNumber = i;
                }
                itemRect.y += _driveLinePixelHeight;
            }

            GUI.EndScrollView();

            if (Event.current.clickCount == 2 && _driveAreaRect.Contains(_mousePos) && _frameDone)
            {
                _driveDoubleClicked = true;
            }
            if (_driveDoubleClicked && Input.GetMouseButtonUp(0) && _frameDone)
            {
                _driveDoubleClicked = false;
                // also start another coroutine to stop the double-click
                // if the button is released over somewhere else
                StartCoroutine(SelectDrive());
                StartCoroutine(WaitForFrame());
                _messageWindowDelay = true;
            }

            foreach (Touch touch in Input.touches)
            {
                if (touch.tapCount == 2 && _driveAreaRect.Contains(_mousePos) && _frameDone)
                {
                    StartCoroutine(SelectDrive());
                    StartCoroutine(WaitForFrame());
                    _messageWindowDelay = true;
                    break;
                }
            }
        }

        // file list window
        GUI.SetNextControlName("Area");
        GUI.Box(_fileBoxRect, string.Empty);

        _scrollPos = GUI.BeginScrollView(_fileAreaRect, _scrollPos, _viewRect);
        itemRect = new Rect(_fileAreaRect.x, _fileAreaRect.y, 9999, _linePixelHeight);
        for (int i = 0; i < _fileDisplayList.Length; i++)
        {
            if (GUI.Button(itemRect, _fileDisplayList[i], i == _selectedFileNumber ? _scrollViewStyleSelected : _scrollViewStyle) && _frameDone)
            {
                GUI.FocusControl("Area");
                _selectedFileNumber = i;
            }
            itemRect.y += _linePixelHeight;
        }

        GUI.EndScrollView();
        if (_selectedFileNumber != _oldSelectedFileNumber && _frameDone)
        {
            if (_fileType == FileType.Save)
            {
                if (_selectedFileNumber >= _dirList.Count && _selectedFileNumber - _dirList.Count < _fileList.Count)
                {
                    _fileName = _fileList[_selectedFileNumber - _dirList.Count];
                }
            } else
            {
                _fileName = _selectedFileNumber >= _dirList.Count && _selectedFileNumber - _dirList.Count < _fileList.Count
                                    ? _fileList[_selectedFileNumber - _dirList.Count]
                                    : string.Empty;
            }
            _oldSelectedFileNumber = _selectedFileNumber;
            if (_fileType == FileType.Save && AutoAddExtension && !_fileName.EndsWith(AddedExtension))
            {
                _fileName += AddedExtension;
            }
        }

        if (Event.current.clickCount == 2 && _fileAreaRect.Contains(_mousePos) && _frameDone)
        {
            _doubleClicked = true;
        }
        if (_doubleClicked && Input.GetMouseButtonUp(0) && _frameDone)
        {
            _doubleClicked = false;
            // also start another coroutine to stop the double-click
            // if the button is released over somewhere else
            StartCoroutine(SelectFile());
            StartCoroutine(WaitForFrame());
            _messageWindowDelay = true;
        }

        foreach (Touch touch in Input.touches)
        {
            if (touch.tapCount == 2 && _fileAreaRect.Contains(_mousePos) && _frameDone)
            {
                StartCoroutine(SelectFile());
                StartCoroutine(WaitForFrame());
                _messageWindowDelay = true;
                break;
            }
        }

        // bottom area buttons (cancel / open / save)
        GUI.enabled = !_showMessageWindow;
        if (GUI.Button(
            new Rect(_fileWindowRect.width - _buttonPositionX - (ButtonSize.x + 15), _fileWindowRect.height - _buttonPositionY, ButtonSize.x, ButtonSize.y), "Cancel"))
        {
            CloseFileWindow(true);
        }
        GUI.enabled = !_showMessageWindow;

        if (_fileType == FileType.Open)
        {
            if (_selectedFileNumber == -1)
            {
                GUI.enabled = false;
            }
        } else if (_fileType == FileType.Folder)
        {
            if (_selectedFileNumber >= _dirList.Count || (_pathList.Length > 1 && _selectedFileNumber == 0))
            {
                GUI.enabled = false;
            }
        } else
        {
            // _fileType = FileType.Save
            if (_selectedFileNumber == -1 || _selectedFileNumber >= _dirList.Count)
            {
                if ((!AutoAddExtension && _fileName == string.Empty) || (AutoAddExtension && _fileName == AddedExtension))
                {
                    GUI.enabled = false;
                }
            }
        }

        if (GUI.Button(
            new Rect(_fileWindowRect.width - _buttonPositionX, _fileWindowRect.height - _buttonPositionY, ButtonSize.x, ButtonSize.y), _selectButtonText[(int)_fileType]))
        {
            if (_fileType == FileType.Folder)
            {
                if ((_pathList.Length > 1 && _selectedFileNumber > 0) ||
                    (_pathList.Length == 1 && _selectedFileNumber >= 0))
                {
                    if (_selectedFileNumber < _dirList.Count)
                    {
                        _filePath = Path.Combine(_filePath, _dirList[_selectedFileNumber]);
                    }
                }
                CloseFileWindow(false);
                _selectionFunction(_filePath);
                return;
            } else
            {
                StartCoroutine(SelectFile());
            }
        }
        GUI.enabled = !_showMessageWindow;

        // this is the popup for the list caption
        if (_pathList.Length > 0 && Popup.List(PopupRect, ref _showPopup, ref _selectedPath, _pathList[0], _pathList, _popupButtonStyle, _popupBoxStyle, _popupListStyle)
            && _selectedPath > 0)
        {
            BuildPathList(_selectedPath);
        }
        GUI.enabled = !_showMessageWindow;

        if (AllowWindowDrag)
        {
            GUI.DragWindow();
        }
    }

    /// <summary>
    /// Shows the error.
    /// </summary>
    /// <param name='msg'>
    /// Message describing error.
    /// </param>
    void ShowError(string msg)
    {
        _message = msg;
        _messageWindowTitle = "Error";
        _showMessageWindow = true;
        _messageWindowType = MessageWindowType.Error;
        _fileName = string.Empty;
    }

    /// <summary>
    /// Draws the message window.
    /// </summary>
    /// <param name='windowID'>
    /// Not used, but needed since this is a GUI.WindowFunction.
    /// </param>
    void MessageWindow(int windowID)
    {
        GUI.Label(new Rect(FileWindowInset, _windowOffset + 10, _messageWindowRect.width - FileWindowInset * 2,
            _messageWindowRect.height - (_windowOffset + FileWindowInset + ButtonSize.y + 25)), _message);
        if (_messageWindowType == MessageWindowType.Error)
        {
            if (GUI.Button(
                new Rect(MessageWindowSize.x - (FileWindowInset + ButtonSize.x * 2 + 25),
                         MessageWindowSize.y - (ButtonSize.y + FileWindowInset), ButtonSize.x, ButtonSize.y), "OK") && _frameDone)
            {
                CloseMessageWindow(false);
            }
        } else if (_messageWindowType == MessageWindowType.Confirm)
        {
            if (GUI.Button(
                new Rect(MessageWindowSize.x - (FileWindowInset + ButtonSize.x * 2 + 25),
                         MessageWindowSize.y - (ButtonSize.y + FileWindowInset), ButtonSize.x, ButtonSize.y), _button1Text) && _frameDone)
            {
                CloseMessageWindow(false);
            }
            if (GUI.Button(
                new Rect(MessageWindowSize.x - (FileWindowInset + ButtonSize.x),
                         MessageWindowSize.y - (ButtonSize.y + FileWindowInset), ButtonSize.x, ButtonSize.y), _button2Text) && _frameDone)
            {
                CloseMessageWindow(true);
            }
        }
    }

    /// <summary>
    /// Closes the message window.
    /// </summary>
    /// <param name='isConfirmed'>
    /// Switch to indicate wether or not the user confirmed the message, ie did they click the yes/confirm button or not.
    /// </param>
    void CloseMessageWindow(bool isConfirmed)
    {
        _showMessageWindow = false;
        _confirm = isConfirmed;
    }

    /// <summary>
    /// A coroutine to set frameDone to true on the next frame, and then stop the coroutine.
    /// </summary>
    /// <returns>
    /// Returns an IEnumerator, required for all coroutines.
    /// </returns>
    IEnumerator WaitForFrame()
    {
        _frameDone = false;
        _selectedFileNumber = -1;
        _selectedDriveNumber = -1;
        yield return null;
        _frameDone = true;
        _selectedFileNumber = -1;
        _selectedDriveNumber = -1;
    }

    /// <summary>
    /// Builds the path by going backwards from a certain index to the end of the current pathList.
    /// </summary>
    /// <param name='pathEntry'>
    /// Starting index to begin building the new path.
    /// </param>
    /// <example>
    /// pathList = { "players", "mike", "textures" } would build a path "/players/mike/textures/"
    /// if buildPathListing(0) is called, or "/players/mike/" if called with buildPathListing(1).
    /// </example>
    void BuildPathList(int pathEntry)
    {
        _filePath = string.Empty;
        for (int i = (_pathList.Length - 1); i >= pathEntry; i--)
        {
            _filePath += _pathList[i].text;
            _filePath += _pathChar;
        }
        _selectedPath = -1;
        GetCurrentFileInfo();
    }

    /// <summary>
    /// Gets all directories and files in the current filepath, then sorts and displays them.
    /// </summary>
    void GetCurrentFileInfo()
    {
        // grab filepath info
        _dirList = new List<string>();
        _fileList = new List<string>();
        DirectoryInfo dir = new DirectoryInfo(_filePath);
        if (!dir.Exists)
        {
            HandleError(string.Format("The directory \"{0}\" does not exist", _filePath));
            return;
        }
        FileInfo[] fileInfo = null;
        DirectoryInfo[] dirInfo = null;
        try
        {
            fileInfo = dir.GetFiles();
            dirInfo = dir.GetDirectories();
        } catch (System.Exception ex)
        {
            HandleError(ex.Message);
            return;
        }
        string[] paths = _filePath.Split(_pathChar);
        List<string> pathListTmp = new List<string>();
        for (int i = 0; i < paths.Length - 1; i++)
        {
            if (paths[i] == string.Empty)
            {
                pathListTmp.Add(_pathChar.ToString());
            } else
            {
                pathListTmp.Add(paths[i]);
            }
        }
        pathListTmp.Reverse();
        _pathList = new GUIContent[pathListTmp.Count];
        for (int i = 0; i < _pathList.Length; i++)
        {
            _pathList[i] = new GUIContent(pathListTmp[i], FolderIcon);
        }
        if (_pathList.Length != 1)
        {
            _dirList.Add("..");
        }
        if (dirInfo.Length > 0)
        {
            for (int i = 0; i < dirInfo.Length; i++)
            {
                _dirList.Add(dirInfo[i].Name);
            }
            _dirList.Sort();
        }
        if (_showFiles && fileInfo.Length > 0)
        {
            for (int i = 0; i < fileInfo.Length; i++)
            {
                if (FilterFiles && FilterFileExtensions.Length > 0)
                {
                    // check for extensions
                    bool noExtensionMatched = true;
                    for (int s = 0; s < FilterFileExtensions.Length; s++)
                    {
                        if (fileInfo[i].Name.EndsWith(FilterFileExtensions[s]))
                        {
                            noExtensionMatched = false;
                            break;
                        }
                    }
                    if (noExtensionMatched)
                    {
                        // extension not found
                        continue;
                    }
                }
                _fileList.Add(fileInfo[i].Name);
            }
            _fileList.Sort();
        }
        _fileDisplayList = new GUIContent[_dirList.Count + _fileList.Count];
        for (int i = 0; i < _dirList.Count; i++)
        {
            _fileDisplayList[i] = new GUIContent(_dirList[i], FolderIcon);
        }
        for (int i = 0; i < _fileList.Count; i++)
        {
            _fileDisplayList[i + _dirList.Count] = new GUIContent(_fileList[i], FileIcon);
        }
        _selectedFileNumber = _oldSelectedFileNumber = -1;
        _selectedDriveNumber = -1;
        _driveScrollPos = Vector2.zero;
        _scrollPos = Vector2.zero;
        UpdateRects();
    }

    /// <summary>
    /// Handles an error by displaying a message, and setting the filepath to the default (Application.dataPath).
    /// </summary>
    /// <param name='errorMessage'>
    /// A message describing the error.
    /// </param>
    void HandleError(string errorMessage)
    {
        _messageWindowRect = new Rect(Screen.width / 2 - MessageWindowSize.x / 2,
                                          Screen.height / 2 - MessageWindowSize.y / 2,
                                          MessageWindowSize.x, MessageWindowSize.y);
        ShowError(errorMessage);
        SetDefaultPath();
        _fileDisplayList = new GUIContent[0];
        _pathList = new GUIContent[0];
    }

    /// <summary>
    /// Sets the starting directory for the file browser.
    /// </summary>
    /// <param name='thisPath'>
    /// The new starting directory.
    /// </param>
    public void SetPath(string thisPath)
    {
        _filePath = thisPath;
        _filePath = _filePath.Replace('/', _pathChar);
        if (!_filePath.EndsWith(_pathChar.ToString()))
        {
            _filePath += _pathChar;
        }
    }

    /// <summary>
    /// Opens the window to select an existing file.
    /// </summary>
    /// <param name='openFileFunction'>
    /// Function to call (after the window has closed) with the name of the file selected as an argument.
    /// </param>
    public void OpenFileWindow(System.Action<string> openFileFunction)
    {
        if (_fileWindowOpen)
        {
            return;
        }
        _selectionFunction = openFileFunction;
        _showFiles = true;
        _fileType = FileType.Open;
        ShowFileWindow();
    }

    /// <summary>
    /// Opens the window to select a folder.
    /// </summary>
    /// <param name='showFiles'>
    /// Indicates whether or not to show files in the file list.
    /// </param>
    /// <param name='openFolderFunction'>
    /// Function to call (after the window has closed) with the name of the folder selected as an argument.
    /// </param>
    public void OpenFolderWindow(bool showFiles, System.Action<string> openFolderFunction)
    {
        if (_fileWindowOpen)
        {
            return;
        }
        _selectionFunction = openFolderFunction;
        _showFiles = showFiles;
        _fileType = FileType.Folder;
        ShowFileWindow();
    }

    /// <summary>
    /// Opens the window to save a file.
    /// </summary>
    /// <param name='saveFileFunction'>
    /// Function to call (after the window has closed) with the name of the file saved as an argument.
    /// </param>
    public void SaveFileWindow(System.Action<string> saveFileFunction)
    {
        if (_fileWindowOpen)
        {
            return;
        }
        _selectionFunction = saveFileFunction;
        _showFiles = true;
        _fileType = FileType.Save;
        ShowFileWindow();
        _windowOpenedCounter = 2;
    }

    /// <summary>
    /// Shows the file window centered if showWindowCentered is true.
    /// Sets all the required states.
    /// Gets the file information for the current directory.
    /// Also sets up all the rectangles used for the file explorer, scrollview, etc.
    /// </summary>
    void ShowFileWindow()
    {
        if (ShowWindowCentered)
        {
            _fileWindowRect.x = Screen.width / 2 - _fileWindowRect.width / 2;
            _fileWindowRect.y = Screen.height / 2 - _fileWindowRect.height / 2;
        }
        GetCurrentFileInfo();
        _windowTitle = _fileWindowTitles[(int)_fileType];
        _fileWindowOpen = true;
        _lastRect = _fileWindowRect;
        enabled = true;
        _fileName = string.Empty;
        GUIStyle textStyle = GuiSkin.GetStyle("textfield");
        _textFieldRect = new Rect(FileWindowInset + 90,
                                PopupRect.y + PopupRect.height + 15,
                                0, 0);
        if (_fileType != FileType.Folder)
        {
            _textFieldRect.height = textStyle.CalcHeight(new GUIContent(" "), 1) + textStyle.padding.top;
        }

        _driveBoxRect = new Rect(FileWindowInset,
                                _textFieldRect.y + _textFieldRect.height + (_fileType == FileType.Folder ? 0 : 15),
                                85, 0);
        _driveAreaRect = _driveBoxRect;
        _driveAreaRect.x += _xIndent;
        _driveAreaRect.y += _yIndent;

        _fileBoxRect = new Rect(ShowVolumes ? _driveBoxRect.xMax + 15 : FileWindowInset,
                                _textFieldRect.y + (_fileType == FileType.Folder ? _textFieldRect.height : 15),
                                0, 0);

        _fileAreaRect = _fileBoxRect;
        _fileAreaRect.x += _xIndent;
        _fileAreaRect.y += _yIndent;

        _bottomAreaSpace = FileWindowInset + 15 + (int)ButtonSize.y;
        _scrollbarWidth = (int)GuiSkin.GetStyle("verticalscrollbar").fixedWidth;
        _buttonPositionX = FileWindowInset + (int)ButtonSize.x;
        _buttonPositionY = FileWindowInset + (int)ButtonSize.y;
        UpdateRects();
    }

    /// <summary>
    /// If a message is sent after the FileBrowser has been closed, this method will set the function to be called.
    /// </summary>
    /// <param name='closeWindowFunction'>
    /// The function to call after the FileBrowser is closed.
    /// </param>
    public void SendWindowCloseMessage(System.Action closeWindowFunction)
    {
        _sendCloseMessage = true;
        _closeWindowFunction = closeWindowFunction;
    }

    /// <summary>
    /// Stops the FileBrowser from sending a message on closing a window.
    /// </summary>
    public void DontSendWindowCloseMessage()
    {
        _sendCloseMessage = false;
    }

    /// <summary>
    /// If a message is sent after the FileBrowser is closed without selecting a file, this method will
    /// set the function to be called.
    /// </summary>
    /// <param name='cancelWindowFunction'>
    /// The function to call after the FileBrowser is closed without selecting a file.
    /// </param>
    public void SendWindowCancelMessage(System.Action cancelWindowFunction)
    {
        _sendCancelMessage = true;
        _cancelWindowFunction = cancelWindowFunction;
    }

    /// <summary>
    /// Stops the FileBrowser from sending a message on closing a window without selecting a file.
    /// </summary>
    public void DontSendWindowCancelMessage()
    {
        _sendCancelMessage = false;
    }

    /// <summary>
    /// If a message is sent after the window has been changed, this method will set the function to be called.
    /// </summary>
    /// <param name='changeWindowFunction'>
    /// The function to call if the window has been moved or resized.
    /// </param>
    public void SendWindowChangeMessage(System.Action changeWindowFunction)
    {
        _sendChangeMessage = true;
        _changeWindowFunction = changeWindowFunction;
    }

    /// <summary>
    /// Toggles whether or not to send a change window message when the FileBrowser window is moved or resized.
    /// </summary>
    public void DontSendWindowChangeMessage()
    {
        _sendChangeMessage = false;
    }

    /// <summary>
    /// Closes the file window whether file was selected or the user clicked cancel.
    /// </summary>
    /// <param name='isCancel'>
    /// isCancel: if true, a message is sent to the cancel function if one is set, otherwise
    /// a message is sent to the close message function if one is set.
    /// </param>
    public void CloseFileWindow(bool isCancel)
    {
        if (_showMessageWindow)
        {
            return;
        }
        _fileWindowOpen = false;
        _selectedFileNumber = _oldSelectedFileNumber = -1;
        _selectedDriveNumber = -1;
        _fileName = string.Empty;
        if (isCancel)
        {
            if (_sendCancelMessage)
            {
                _cancelWindowFunction();
            }
        } else if (_sendCloseMessage)
        {
            _closeWindowFunction();
        }
        enabled = false;
    }

    /// <summary>
    /// Sets the title of the file window.
    /// </summary>
    /// <param name='title'>
    /// The title to use.
    /// </param>
    public void SetWindowTitle(string title)
    {
        _windowTitle = title;
    }

    /// <summary>
    /// Attempts to select a file.
    /// If the selected item is a directory, this method will change to that directory.
    /// If the selected item is a file, and the FileBrowser is in "Save" mode, then it checks for overwriting first.
    /// If the selected item is a file, and the FileBrowser is in "Open" mode, then the file is opened.
    /// </summary>
    /// <returns>
    /// Returns an IEnumerator, required for all coroutines.
    /// </returns>
    public IEnumerator SelectFile()
    {
        if (_showMessageWindow || _selectFileInProgress)
        {
            yield break;
        }
        if (_selectedFileNumber == 0 && _pathList.Length > 1)
        {
            _filePath = Path.GetFullPath(_filePath + _dirList[_selectedFileNumber] + _pathChar);
            GetCurrentFileInfo();
            yield break;
        }
        if (_selectedFileNumber >= 0 && _selectedFileNumber < _dirList.Count)
        {
            _filePath += _dirList[_selectedFileNumber] + _pathChar;
            GetCurrentFileInfo();
            yield break;
        }
        // don't do anything if there is no file in the box or a selected file
        if (((_fileType != FileType.Save || !AutoAddExtension) && _fileName == string.Empty) ||
            (_fileType == FileType.Save && AutoAddExtension && _fileName == AddedExtension))
        {
            yield break;
        }

        _selectFileInProgress = true;

        string thisFileName = _fileName;
        if (_fileType == FileType.Save)
        {
            if (AutoAddExtension && !thisFileName.EndsWith(AddedExtension))
            {
                // append extension
                thisFileName += AddedExtension;
            }

            // check for overwrite
            for (int i = 0; i < _fileList.Count; i++)
            {
                string file = _fileList[i];
                if (file == thisFileName)
                {
                    // show prompt
                    _messageWindowRect = new Rect(Screen.width / 2 - MessageWindowSize.x / 2,
                                                      Screen.height / 2 - MessageWindowSize.y / 2,
                                                      MessageWindowSize.x, MessageWindowSize.y);
                    _message = string.Format("\"{0}\" already exists. Do you want to replace it?", thisFileName);
                    _messageWindowTitle = "Confirm";
                    _messageWindowType = MessageWindowType.Confirm;
                    _button1Text = "Cancel";
                    _button2Text = "Replace";
                    _showMessageWindow = true;
                    while (_showMessageWindow)
                    {
                        _fileName = thisFileName;
                        yield return null;
                    }
                    if (!_confirm)
                    {
                        _selectFileInProgress = false;
                        yield break;
                    }
                }
            }
        }

        if (_fileType == FileType.Open || _fileType == FileType.Save)
        {
            CloseFileWindow(false);
            _selectionFunction(_filePath + thisFileName);
            if (_fileType == FileType.Save)
            {
                GetCurrentFileInfo();
            }
        }
        _selectFileInProgress = false;
    }

    /// <summary>
    /// Attempts to select a drive (although it can also select folders u can't get to due to the way 
    /// BuildPathList() works).
    /// </summary>
    /// <returns>
    /// IEnumerator - required for all coroutines.
    /// </returns>
    public IEnumerator SelectDrive()
    {
        if (_showMessageWindow)
        {
            yield break;
        }
        if (_selectedDriveNumber >= 0 && _selectedDriveNumber < _drives.Length)
        {
            _filePath = _drives[_selectedDriveNumber].text + _pathChar;
            GetCurrentFileInfo();
            yield break;
        }
        // don't do anything if there is no file in the box or a selected file
        if ((_fileType != FileType.Save && _fileName == string.Empty) ||
            (_fileType == FileType.Save && AutoAddExtension && _fileName == AddedExtension))
        {
            yield break;
        }
    }
}

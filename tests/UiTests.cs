/*
 * Loads the Workspace scene in the Player host and drives its UI and camera through simulated
 * axes, buttons, hover and clicks on objects found by path. It then checks positions, rotations,
 * labels and the saved prefs. The constructor builds a temp folder of empty dvdbnd0 to dvdbnd3
 * .bhd5 and .bdt files, sets it as the data folder and points prefs into it. Dispose resets the
 * player first, then restores the static language, hover and data folder and deletes the folder.
 * Most tests Load and run one frame, then change inputs and advance a counted number of frames,
 * since eases and tweens move over time.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.TestScene;

namespace Tests;

/// <summary>The Workspace scene's UI: camera, options, feedback line, menus and scene helpers.</summary>
public class UiTests : IDisposable
{
    readonly string _dir = Path.Combine(Path.GetTempPath(), "ui-" + Guid.NewGuid().ToString("N"));
    string Prefs => Path.Combine(_dir, "prefs.txt");

    public UiTests()
    {
        Player.Reset();
        Directory.CreateDirectory(_dir);
        for (int i = 0; i < 4; i++)
            foreach (var ext in new[] { ".bhd5", ".bdt" }) File.WriteAllBytes(Path.Combine(_dir, "dvdbnd" + i + ext), new byte[0]);
        // The data folder is set directly, so the workspace scene loads without passing through
        // the start scene's search.
        global::Environment.Instance.DarkSoulsDataDir = _dir;
        System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Prefs);
        // hoveredObject is static, so it is cleared here and in Dispose; otherwise a hover left by
        // one test would block the next test's drags.
        UICamera.hoveredObject = null;
    }

    public void Dispose()
    {
        Player.Reset();
        UICamera.hoveredObject = null;
        // Localization.language is static, and the options test switches it to Japanese.
        Localization.language = "English";
        global::Environment.Instance.DarkSoulsDataDir = null;
        System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", null);
        Directory.Delete(_dir, true);
    }

    static void Load()
    {
        Scenes.Register();
        Player.LoadScene(Scenes.WorkspaceScene);
    }

    static T Get<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>
    /// Unlike StartupTests, this click sends OnPress down and up before OnClick, as the UI toolkit
    /// does.
    /// </summary>
    static void Click(string path) => TestScene.Click(Find(path));

    static Vector3 Pos(string path) => Find(path).transform.localPosition;

    // A loaded model: one skinned mesh spanning (0,0,0)..(2,2,2) from its position.
    static GameObject Model(Vector3 at, Transform parent = null)
    {
        // The name c0000 lets the camera test find this object again by path.
        var go = new GameObject("c0000");
        go.transform.parent = parent;
        go.transform.position = at;
        var r = go.AddComponent<SkinnedMeshRenderer>();
        // Two vertices give bounds from (0,0,0) to (2,2,2); placed at (10,0,0), its world bounds
        // run from 10 to 12 on x, with centre (11,1,1).
        r.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(2, 2, 2) } };
        return go;
    }

    // A right drag: one frame of mouse motion, then held still while the camera eases in.
    static void Drag(float x, float y)
    {
        // Button 1 is the right mouse button, which both camera controllers check.
        Player.SetMouseButton(1, true);
        Player.SetAxis("Mouse X", x);
        Player.SetAxis("Mouse Y", y);
        Player.Frame();
        // The axes are zeroed after one frame so only that frame's motion counts, and the 40
        // frames let the ease settle.
        Player.SetAxis("Mouse X", 0);
        Player.SetAxis("Mouse Y", 0);
        Player.Frames(40);
        Player.SetMouseButton(1, false);
    }

    /// <summary>
    /// xUnit's precision argument rounds both values to that many decimals before comparing.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual, int digits = 3)
    {
        Assert.Equal(expected.x, actual.x, digits);
        Assert.Equal(expected.y, actual.y, digits);
        Assert.Equal(expected.z, actual.z, digits);
    }

    [Fact]
    public void Camera_OrbitZoomFocus_ThenFlyModeFromPopup()
    {
        Load();
        Player.Frame();
        var cam = Camera.main.transform;
        var target = Find("Orbit Target").transform;
        // A sensitivity of 0.5 halves the orbit, turning 16 degrees into the 8 asserted below.
        Get<UISlider>("Workspace UI/Options/Mouse Sensitivity").value = 0.5f;
        Get<UIPopupList>("Workspace UI/Options/Y Axis").value = "Popup_YAxis_Flipped";

        Drag(1, 1); // half of the orbit's 16 degrees; the flipped y axis turns the camera down
        Assert.Equal(8f, cam.rotation.eulerAngles.y, 2);
        Assert.Equal(8f, cam.rotation.eulerAngles.x, 2);
        float far = Vector3.Distance(cam.position, target.position);
        // Ten frames of scroll, then 30 still frames for the zoom to settle; the camera must end
        // more than one unit closer.
        Player.SetAxis("Mouse ScrollWheel", 1);
        Player.Frames(10);
        Player.SetAxis("Mouse ScrollWheel", 0);
        Player.Frames(30);
        float near = Vector3.Distance(cam.position, target.position);
        Assert.True(near < far - 1, $"{near} vs {far}");

        // Focusing moves the orbit target to the model's bounds centre, (11,1,1), while keeping
        // the zoomed distance.
        Workspace.Instance.FocusCameraOn(Model(new Vector3(10, 0, 0)));
        Player.Frames(30);
        AssertNear(new Vector3(11, 1, 1), target.position);
        Assert.Equal(near, Vector3.Distance(cam.position, target.position), 3);

        Get<UIPopupList>("Workspace UI/Options/Camera Mode").value = "Popup_CameraMode_WASD";
        Assert.False(cam.GetComponent<EditorCameraController>().enabled);
        Assert.True(cam.GetComponent<WASDCameraController>().enabled);
        Assert.False(Find("Workspace UI/Help/Orbit Help").activeSelf);
        Assert.True(Find("Workspace UI/Help/WASD Help").activeSelf);

        // In fly mode, focus places the camera 5 units from the centre along -z, at (11,1,-4).
        Workspace.Instance.FocusCameraOn(Find("c0000"));
        AssertNear(new Vector3(11, 1, -4), cam.position);
        Player.SetMouseButton(1, true);
        Player.SetButton("Camera W", true);
        Player.Frame();
        // One frame with the right button and W held moves the camera 0.1 along z.
        AssertNear(new Vector3(11, 1, -3.9f), cam.position);
        Player.SetButton("Camera W", false);
        Click("Workspace UI/Menu/Focus");
        Player.Frame();
        AssertNear(new Vector3(11, 1, -4), cam.position);
    }

    [Fact]
    public void Options_RestoredUnderVersion_SavedOnExit_ResetToDefaults()
    {
        // Prefs saved under Version=1 are restored: Japanese, fly mode, sensitivity 0.25, moving
        // light and icons off.
        File.WriteAllLines(Prefs, new[] { "Version=1", "Language=日本語", "CameraMode=Popup_CameraMode_WASD", "MouseSensitivity=0.25",
            "YAxisFlipped=Popup_YAxis_Flipped", "MovingLight=0", "AllIcons=0", "EntityIcons=0" });
        Load();
        Player.Frame();
        var cam = Camera.main;
        Assert.Equal("日本語", Localization.language);
        Assert.Equal("Popup_CameraMode_WASD", Get<UIPopupList>("Workspace UI/Options/Camera Mode").value);
        Assert.True(cam.GetComponent<WASDCameraController>().enabled);
        Assert.Equal(0.25f, Get<UISlider>("Workspace UI/Options/Mouse Sensitivity").value);
        Assert.False(Get<UIToggle>("Workspace UI/Options/Moving Light").value);
        Assert.False(Get<PaceX>("Scene/Moving Light").enabled || Get<PaceRotateZ>("Scene/Moving Light").enabled);
        // activeSelf ignores parents, so Audio Icons still reports active while the hidden Icons
        // root hides it.
        Assert.False(Find("Scene/Icons").activeSelf || Find("Scene/Icons/Entity Icons").activeSelf);
        Assert.True(Get<UIToggle>("Workspace UI/Options/Icon Options/Audio Icons").value);
        Assert.True(Find("Scene/Icons/Audio Icons").activeSelf);

        // Reset applies the defaults at once, without a frame.
        Click("Workspace UI/Options/Reset");
        Assert.Equal("Popup_CameraMode_Orbit", Get<UIPopupList>("Workspace UI/Options/Camera Mode").value);
        Assert.True(cam.GetComponent<EditorCameraController>().enabled);
        Assert.Equal("Popup_YAxis_Normal", Get<UIPopupList>("Workspace UI/Options/Y Axis").value);
        Assert.Equal(1f, Get<UISlider>("Workspace UI/Options/Mouse Sensitivity").value);
        Assert.True(Get<UIToggle>("Workspace UI/Options/Icon Options/Entity Icons").value);

        // Player.Reset acts as exit and writes prefs; the language survives the options Reset, and
        // ClearMeshes=0 reflects this toggle.
        Get<UIToggle>("Workspace UI/Options/Clear Meshes").value = false;
        Player.Reset();
        var saved = File.ReadAllLines(Prefs);
        foreach (var line in new[] { "Version=1", "Language=日本語", "CameraMode=Popup_CameraMode_Orbit", "MouseSensitivity=1", "YAxisFlipped=Popup_YAxis_Normal",
            "MovingLight=1", "ClearMeshes=0", "AllIcons=1", "EntityIcons=1", "OtherIcons=1" })
            Assert.Contains(line, saved);
    }

    [Fact]
    public void Feedback_ShowsInColourTween_SlidesIn_ClearsAfterTimeout()
    {
        Load();
        Player.Frames(120);
        var label = Get<UILabel>("Workspace UI/Feedback/Label");
        Messages.SendFeedback("Loading c0000");
        Assert.Equal("Loading c0000", label.text);
        // The text appears red and tweens to white within 60 frames, while the panel slides up to
        // y -340.
        Assert.Equal(Color.red, label.color);
        Player.Frames(60);
        Assert.Equal(Color.white, label.color);
        AssertNear(new Vector3(0, -340, 0), Pos("Workspace UI/Feedback"));
        Player.Frames(180);
        Assert.Equal("Loading c0000", label.text);
        Player.Frames(62); // just over five seconds after the message
        Assert.Equal("", label.text);
        Player.Frames(20);
        // Twenty frames after clearing, the panel is back at its hidden y of -380.
        AssertNear(new Vector3(0, -380, 0), Pos("Workspace UI/Feedback"));

        // The destroy takes effect on the next frame, after which a feedback message reaches no
        // listener and the label keeps its empty text.
        UnityEngine.Object.Destroy(Find("Workspace UI/Feedback"));
        Player.Frame();
        Messages.SendFeedback("Loading c0000"); // the line is gone, and so is its listener
        Assert.Equal("", label.text);
    }

    [Fact]
    public void Menus_Toggles_ElementModes_ButtonSprites_Quit()
    {
        Load();
        Player.Frame();
        const string menu = "Workspace UI/Menu/", options = "Workspace UI/Options/";
        var optionsButton = Find(menu + "Options");
        var look = optionsButton.GetComponent<UISprite>();
        // Hover and press swap the button's sprite to the hover and pressed looks.
        optionsButton.SendMessage("OnHover", true); // only the enabled (closed) look answers
        Assert.Equal("button_hover", look.spriteName);
        optionsButton.SendMessage("OnPress", true);
        Assert.Equal("button_pressed", look.spriteName);
        Click(menu + "Options");
        Player.Frames(30);
        AssertNear(new Vector3(300, 0, 0), Pos("Workspace UI/Options"));
        // The open button is drawn 34 high, against 30 when closed.
        Assert.Equal(("button_open", 34), (look.spriteName, look.height));
        optionsButton.SendMessage("OnHover", true);
        Assert.Equal("button_open_hover", look.spriteName);
        Click(menu + "Help"); // closes the options
        Player.Frames(30);
        AssertNear(new Vector3(600, 0, 0), Pos("Workspace UI/Options"));
        AssertNear(new Vector3(300, -300, 0), Pos("Workspace UI/Help"));
        Assert.Equal(("button", 30), (look.spriteName, look.height));
        // The first background click closes the open Help panel; the second has nothing left to
        // close.
        Click("Workspace UI/Background");
        Player.Frames(30);
        Click("Workspace UI/Background"); // opens nothing
        Player.Frames(30);
        AssertNear(new Vector3(600, -300, 0), Pos("Workspace UI/Help"));
        AssertNear(new Vector3(600, 0, 0), Pos("Workspace UI/Options"));

        Click(options + "About Button");
        Assert.True(Find(options + "About").activeSelf);
        Click(options + "About/Close");
        Assert.False(Find(options + "About").activeSelf);
        // The icon and light toggles take effect at once, without a frame.
        Get<UIToggle>(options + "Icon Options/Entity Icons").value = false;
        Assert.False(Find("Scene/Icons/Entity Icons").activeSelf);
        Get<UIToggle>(options + "Icon Options/All Icons").value = false;
        Assert.False(Find("Scene/Icons").activeSelf);
        Get<UIToggle>(options + "Moving Light").value = false;
        Assert.False(Get<PaceX>("Scene/Moving Light").enabled);
        Assert.False(Get<PaceRotateZ>("Scene/Moving Light").enabled);

        // Character mode slides the entity list to x -400 and the Animation panel up to y -300,
        // and hides the icon options; Maps moves Animation back to y -400 and shows them again.
        Click(menu + "Characters");
        Player.Frames(30);
        Assert.Equal(Workspace.ElementMode.Character, Workspace.Instance.Mode);
        AssertNear(new Vector3(-400, 0, 0), Pos("Workspace UI/Entity List"));
        AssertNear(new Vector3(0, -300, 0), Pos("Workspace UI/Animation"));
        Assert.False(Find(options + "Icon Options").activeSelf);
        Click(menu + "Maps");
        Player.Frames(30);
        AssertNear(new Vector3(0, -400, 0), Pos("Workspace UI/Animation"));
        Assert.True(Find(options + "Icon Options").activeSelf);

        Click(menu + "Quit");
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void ScreenFit_CameraColours_Billboard_PacingAndRotation_ModelBounds()
    {
        // A helper that asks for the workspace before the workspace wakes keeps it.
        Player.Build(() => { new GameObject("Camera").AddComponent<Camera>(); new GameObject("Helper").AddComponent<SetCameraBGColorAfterLoad>(); new GameObject("First").AddComponent<Workspace>(); });
        Player.Frame();
        Assert.Equal("First", Workspace.Instance.name);
        Player.Reset();

        Load();
        // Before the first frame the camera background is 0.1 grey; after one frame it is 0.3,
        // 0.3, 0.35.
        Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1f), Camera.main.backgroundColor);
        Model(new Vector3(10, 0, 0), Find("Scene/Entities").transform);
        Player.SetScreenSize(800, 600);
        Player.Frame();
        Assert.Equal(new Color(0.3f, 0.3f, 0.35f, 1f), Camera.main.backgroundColor);
        Assert.Equal((800, 600), (Get<UIWidget>("Workspace UI/Background").width, Get<UIWidget>("Workspace UI/Background").height));
        Assert.Equal(new Vector3(800, 600, 1), Get<BoxCollider>("Workspace UI/Background").size);
        // _bounds is private, so it is read through reflection; its max (12,2,2) comes from the
        // model at (10,0,0), and min.x may be lower because of other scene content.
        var bounds = (Bounds)typeof(BoundingDisplay).GetField("_bounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Get<BoundingDisplay>("Scene/Entities"));
        AssertNear(new Vector3(12, 2, 2), bounds.max);
        Assert.True(bounds.min.x <= 10);

        var icon = (GameObject)UnityEngine.Object.Instantiate(Workspace.Instance.EntityIconTemplate, new Vector3(5, 0, 5), Quaternion.identity);
        icon.transform.parent = Workspace.Instance.EntityIconsRoot;
        var cam = Camera.main.transform;
        cam.rotation = Quaternion.Euler(20, 30, 0);
        var light = Find("Scene/Moving Light").transform;
        light.localEulerAngles = new Vector3(20, 30, 0); // a tilt the swing keeps
        Player.Frames(59);
        // After 59 frames the icon faces the camera: its forward is the camera's backward.
        AssertNear(-cam.forward, icon.transform.forward);
        // The light paces along x as sin(0.5 t) at height 3, and swings its z angle as 30 sin(t)
        // while keeping the x and y tilt.
        AssertNear(new Vector3(MathF.Sin(Time.time * 0.5f), 3, 0), light.localPosition);
        AssertNear(new Vector3(20, 30, MathF.Sin(Time.time) * 30), light.localEulerAngles, 2);
        Assert.Equal(60f, Find("Scene/Light Rig").transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void Orbit_PointerOverUiBlocks_SensitivityKeptPerController_PitchAndZoomClamped()
    {
        Load();
        Player.Frame();
        var cam = Camera.main.transform;
        // While the pointer is over UI, a drag does not turn the camera.
        UICamera.hoveredObject = Find("Workspace UI/Background");
        Drag(1, 0);
        Assert.Equal(0f, cam.rotation.eulerAngles.y, 3);
        UICamera.hoveredObject = null;
        Get<UISlider>("Workspace UI/Options/Mouse Sensitivity").value = 0.5f;
        var mode = Get<UIPopupList>("Workspace UI/Options/Camera Mode");
        // Switching modes away and back must not apply the sensitivity a second time.
        mode.value = "Popup_CameraMode_WASD";
        mode.value = "Popup_CameraMode_Orbit";
        Drag(1, -20); // halved once, not twice; the pitch stops at 80
        Assert.Equal(8f, cam.rotation.eulerAngles.y, 2);
        Assert.Equal(80f, cam.rotation.eulerAngles.x, 2);
        // A huge scroll shows that zoom stops at a distance of 0.6 from the target.
        Player.SetAxis("Mouse ScrollWheel", 100);
        Player.Frames(60);
        Assert.Equal(0.6f, Vector3.Distance(cam.position, Find("Orbit Target").transform.position), 3);
    }

    [Fact]
    public void Fly_MovesOnlyWithRightButton_FirstOfOppositeKeysWins_BoostDoubles()
    {
        Load();
        Player.Frame();
        Get<UIPopupList>("Workspace UI/Options/Camera Mode").value = "Popup_CameraMode_WASD";
        // With every opposite pair held but no right button, the camera stays at its start,
        // (0,1,-5).
        foreach (var b in new[] { "Camera W", "Camera S", "Camera A", "Camera D", "Camera Up", "Camera Down" }) Player.SetButton(b, true);
        Player.Frame();
        var cam = Camera.main.transform;
        AssertNear(new Vector3(0, 1, -5), cam.position);
        Player.SetButton("Camera Increase Speed", true);
        Player.SetMouseButton(1, true);
        Player.Frame();
        // With the right button and boost held, W beats S, A beats D and Up beats Down, each
        // moving 0.2, which is twice the 0.1 step seen in the first camera test.
        AssertNear(new Vector3(-0.2f, 1.2f, -4.8f), cam.position);
    }

    [Fact]
    public void Options_UnderOtherVersion_NotRestored_AndClearedOnExit()
    {
        // Prefs under another version are ignored and replaced by defaults; on exit they are
        // rewritten under Version=1 without the stale key.
        File.WriteAllLines(Prefs, new[] { "Version=0", "CameraMode=Popup_CameraMode_WASD", "Stale=1" });
        Load();
        Player.Frame();
        Assert.Equal("Popup_CameraMode_Orbit", Get<UIPopupList>("Workspace UI/Options/Camera Mode").value);
        Assert.True(Camera.main.GetComponent<EditorCameraController>().enabled);
        Player.Reset();
        var saved = File.ReadAllLines(Prefs);
        Assert.Contains("Version=1", saved);
        Assert.Contains("CameraMode=Popup_CameraMode_Orbit", saved);
        Assert.DoesNotContain("Stale=1", saved);
    }
}

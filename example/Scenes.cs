// The host's part that the engine's two scene files would be: the start scene (update check, data folder
// search, file browser, modal dialog) and the "Workspace" scene, built as GameObjects carrying the
// application's components with their fields wired as the scenes would wire them.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every object is made with Go and every component with Add, so positions are local to the parent
/// and each component's fields are set as soon as it is added.
/// </summary>
public static class Scenes
{
	public const string StartScene = "Start";
	public const string WorkspaceScene = "Workspace"; // the name InitEnvironment loads

	/// <summary>
	/// Pairs each scene name with its builder; Program.Main calls this before it loads the first
	/// scene by name.
	/// </summary>
	public static void Register()
	{
		Player.RegisterScene(StartScene, BuildStart);
		Player.RegisterScene(WorkspaceScene, BuildWorkspace);
	}

	// The update check's addresses are settings of the example; empty (the default) ends the check at once.
	static string Setting(string name) => System.Environment.GetEnvironmentVariable(name) ?? "";

	/// <summary>
	/// The parent is set before the position, so x and y are local to the parent; z is always 0,
	/// and a null parent makes a root object.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	/// <summary>
	/// init runs right after the component is added and before it is returned, so its fields are in
	/// place before the builder's next line; without init the component keeps its defaults.
	/// </summary>
	static T Add<T>(GameObject g, Action<T> init = null) where T : Component
	{
		var c = g.AddComponent<T>();
		init?.Invoke(c);
		return c;
	}

	/// <summary>
	/// Deactivates and returns the same object, so creating and deactivating fit in one expression.
	/// </summary>
	static GameObject Inactive(GameObject g)
	{
		g.SetActive(false);
		return g;
	}

	/// <summary>
	/// Creates a child object with the given name, carrying a UILabel that shows text.
	/// </summary>
	static UILabel Label(string name, GameObject parent, string text, float x = 0, float y = 0) =>
		Add<UILabel>(Go(name, parent, x, y), l => l.text = text);

	// A button: a sprite with a collider for the UI toolkit's clicks, and its caption.
	static GameObject Button(string name, GameObject parent, float x, float y, UIAtlas atlas = null)
	{
		var b = Go(name, parent, x, y);
		Add<UISprite>(b, s => { s.atlas = atlas; s.spriteName = "button"; });
		Add<BoxCollider>(b, c => c.size = new Vector3(120, 30, 1));
		Label("Label", b, name);
		return b;
	}

	/// <summary>
	/// The first item becomes the value, so items must not be empty.
	/// </summary>
	static UIPopupList Popup(string name, GameObject parent, float y, params string[] items) =>
		Add<UIPopupList>(Go(name, parent, 0, y), p => { p.items.AddRange(items); p.value = items[0]; });

	// A checkbox, on, with a listener for each target: a component it enables or an object it activates. The
	// listeners come first in the scene, so they have subscribed when the checkbox announces its value in its Start.
	static UIToggle Toggle(string name, GameObject parent, float y, params UnityEngine.Object[] targets)
	{
		var g = Go(name, parent, 0, y);
		var enable = targets.OfType<Behaviour>().Select(b => Add<SetComponentEnabledCheckbox>(g, s => s.Target = b)).ToList();
		var activate = targets.OfType<GameObject>().Select(o => Add<SetGameObjectActiveCheckbox>(g, s => s.Target = o)).ToList();
		var toggle = Add<UIToggle>(g, t => t.value = true);
		enable.ForEach(s => s.Checkbox = toggle);
		activate.ForEach(s => s.Checkbox = toggle);
		return toggle;
	}

	// A sliding panel's tween, resting hidden; pointBack makes toggles and close-all see the panel as closed.
	static TweenPosition Slide(GameObject g, Vector3 hidden, Vector3 shown, bool pointBack)
	{
		g.transform.localPosition = hidden;
		var t = Add<TweenPosition>(g, tw => { tw.from = hidden; tw.to = shown; tw.duration = 0.25f; });
		if (pointBack) t.PlayReverse();
		t.enabled = false;
		return t;
	}

	/// <summary>
	/// Version groups the update UI: the changelog, loading bar and download notice start inactive
	/// and are handed to VersionCheck, which also gets the whole group as DisableOnComplete.
	/// InitEnvironment is created disabled and handed to the check as EnableOnComplete.
	/// </summary>
	static void BuildStart()
	{
		var ui = Go("Start UI");
		var version = Go("Version", ui);
		var info = Label("Info", ui, "", 0, -360);
		var changelog = Inactive(Go("Changelog", version));
		var changelogText = Label("Text", changelog, "");
		var bar = Add<UIProgressBar>(Inactive(Go("Loading Bar", version, 0, -200)), b => b.value = 0f);
		var downloaded = Inactive(Go("Download Complete", version, 0, -240));
		Label("Text", downloaded, "The update was saved to the temp folder.");
		var continueButton = Button("Continue", downloaded, 0, -40);
		var error = Label("Error", ui, "", 0, -300);

		var init = Add<InitEnvironment>(Go("Init Environment"), e =>
		{
			// ErrorMessageLabel is the Error label in the start UI.
			e.RequiredFiles = new[] { "dvdbnd0.bhd5", "dvdbnd1.bhd5", "dvdbnd2.bhd5", "dvdbnd3.bhd5" };
			e.ErrorMessageLabel = error;
			e.enabled = false;
		});
		var check = Add<VersionCheck>(Go("Version Check"), v =>
		{
			v.CurrentVersion = "1.0";
			v.VersionUrl = Setting("EXAMPLE_VERSION_URL");
			v.ChangelogUrl = Setting("EXAMPLE_CHANGELOG_URL");
			v.UpdateLocationUrl = Setting("EXAMPLE_UPDATE_URL");
			v.ShowForChangelog = new[] { changelog };
			v.Changelog = changelogText;
			v.DisableOnComplete = new[] { version };
			v.EnableOnComplete = init;
			v.LoadingBar = bar;
			v.ShowOnDownloadComplete = new[] { downloaded };
		});
		// SetInfoLabel is given the check, the Info label and the format "Version {0}".
		Add<SetInfoLabel>(info.gameObject, s => { s.VersionChecker = check; s.InfoLabel = info; s.Format = "Version {0}"; });
		Add<ContinueButton>(continueButton, c => c.VersionChecker = check);
		Add<ReadCommandLineArgs>(Go("Command Line"));

		// A GUISkin built in code in place of an asset, with explicit paddings, a 16-wide vertical
		// scrollbar and four custom styles present by name.
		var skin = new GUISkin { name = "File Browser Skin" };
		skin.box.padding = new RectOffset { left = 4, top = 4 };
		skin.window.padding = new RectOffset { left = 8, top = 20 };
		skin.verticalScrollbar.fixedWidth = 16;
		skin.customStyles = new[]
		{
			new GUIStyle { name = "listScrollview" },
			new GUIStyle { name = "popupList" },
			new GUIStyle { name = "popupButton" },
			new GUIStyle { name = "popupBox" },
		};
		// The file browser is internal to the application, so its field is set by name, as the engine loads a scene.
		var browser = Go("File Browser").AddComponent(typeof(ModalDialog).Assembly.GetType("FileBrowser"));
		// GetField finds only a public instance field named GuiSkin, so renaming that field shows
		// up only at run time.
		browser.GetType().GetField("GuiSkin").SetValue(browser, skin);

		Dialog(ui);
	}

	// Each scene has the modal dialog (the update question, the save question); placed active, it hides itself when it wakes.
	static void Dialog(GameObject ui)
	{
		var dialog = Go("Modal Dialog", ui);
		Add<ModalDialog>(dialog, d =>
		{
			d.TitleLabel = Label("Title", dialog, "", 0, 60);
			d.MessageLabel = Label("Message", dialog, "", 0, 20);
			d.YesButton = Button("Yes", dialog, -70, -40);
			d.NoButton = Button("No", dialog, 70, -40);
			d.OkButton = Button("Ok", dialog, 0, -40);
		});
	}

	static void BuildWorkspace()
	{
		// Without a data folder this clears the scene and goes back to the start scene.
		Add<NoEnvironmentCheck>(Go("No Environment Check"), n => n.LevelName = StartScene);

		// The camera wakes first, so the controllers' sensitivities are set before the options touch them.
		var cam = Go("Main Camera");
		// The MainCamera tag lets Camera.main find this camera.
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 1, -5);
		Add<Camera>(cam);
		// The orbit and WASD controllers share the camera, each with its own root target object.
		// WASD starts disabled, which matches orbit being the camera mode popup's first item.
		Add<EditorCameraController>(cam, c => c.Target = Go("Orbit Target").transform);
		var wasd = Add<WASDCameraController>(cam, c => c.Target = Go("WASD Target").transform);
		wasd.enabled = false;
		Add<SetCameraBGColorOnStartup>(cam, s => s.BackgroundColor = new Color(0.1f, 0.1f, 0.1f, 1f));

		// The singletons wake before anything asks for their Instance.
		var managers = Go("Managers");
		Add<CameraManager>(managers);
		Add<HavokGlobal>(managers);
		Add<TextureCache>(managers);

		var scene = Go("Scene");
		var icons = Go("Icons", scene);
		// root makes a named child and returns its Transform, the type the Workspace root fields
		// take.
		Func<string, GameObject, Transform> root = (n, p) => Go(n, p).transform;
		// Templates is inactive, so the icon and entity entry templates under it stay hidden and
		// idle. Each icon template is a Billboard with a UISprite named after the template.
		var templates = Inactive(Go("Templates"));
		Func<string, GameObject> icon = n => { var g = Go(n, templates); Add<Billboard>(g); Add<UISprite>(g, s => s.spriteName = n); return g; };
		var entities = root("Entities", scene);
		Add<BoundingDisplay>(entities.gameObject);
		// Workspace gets the entity, object and map piece roots under Scene, one icon root per
		// kind under Icons, and one icon template per kind.
		var ws = Add<Workspace>(Go("Workspace"), w =>
		{
			w.EntitiesRoot = entities;
			w.ObjectsRoot = root("Objects", scene);
			w.MapPiecesRoot = root("Map Pieces", scene);
			w.EntityIconsRoot = root("Entity Icons", icons);
			w.ObjectIconsRoot = root("Object Icons", icons);
			w.AudioIconsRoot = root("Audio Icons", icons);
			w.ParticlesIconsRoot = root("Particles Icons", icons);
			w.LightIconsRoot = root("Light Icons", icons);
			w.OtherIconsRoot = root("Other Icons", icons);
			w.EntityIconTemplate = icon("Entity Icon");
			w.ObjectIconTemplate = icon("Object Icon");
			w.AudioIconTemplate = icon("Audio Icon");
			w.ParticlesIconTemplate = icon("Particles Icon");
			w.LightIconTemplate = icon("Light Icon");
			w.OtherIconTemplate = icon("Other Icon");
		});
		// The mesh generator sits on the Workspace object and is assigned after Add returns, once
		// the init has run.
		ws.MeshGenerator = Add<UnityMeshGenerator>(ws.gameObject);
		Add<SetCameraBGColorAfterLoad>(ws.gameObject, s => s.TargetColor = new Color(0.3f, 0.3f, 0.35f, 1f));

		// PaceX and PaceRotateZ on this light are the targets of the Moving Light checkbox in the
		// options; the rotating Light Rig is not tied to any option.
		var light = Go("Moving Light", scene, 0, 3);
		var paceX = Add<PaceX>(light, p => p.Speed = 0.5f);
		var paceZ = Add<PaceRotateZ>(light, p => { p.Speed = 1f; p.StartAngle = 0f; p.Sweep = 30f; });
		Add<RotateZ>(Go("Light Rig", scene, 0, 5), r => r.Speed = 1f);

		var ui = Go("Workspace UI");
		Dialog(ui);
		// The buttons and UIButtonSprites refer to sprites by these names. The open variants are
		// 34 tall and the rest 30, all 120 wide.
		var atlas = Add<UIAtlas>(Go("Atlas", ui));
		foreach (var n in new[] { "button", "button_hover", "button_pressed", "button_open", "button_open_hover", "button_open_pressed" })
			atlas.spriteList.Add(new UISpriteData { name = n, width = 120, height = n.Contains("open") ? 34 : 30 });

		// The background's widget and collider are sized to the screen by their Match components;
		// CloseAllMenus is added to this object further down.
		var bg = Go("Background", ui);
		Add<WidgetMatchScreenSize>(bg, w => w.Widget = Add<UIWidget>(bg));
		Add<BoxColliderMatchScreenSize>(bg, b => b.TargetCollider = Add<BoxCollider>(bg));

		// Animation list and its buttons (shown only when the loaded character has animations).
		var anim = Go("Animation", ui, 0, -300);
		// The panel rests hidden at y -400 and slides to -300. Two VisibleIfAnimationsAvailable
		// components share the controller, each watching one of the two buttons.
		var animTween = Slide(anim, new Vector3(0, -400, 0), new Vector3(0, -300, 0), true);
		var animList = Add<AnimationListController>(anim, a => a.AnimationListDropdown = Add<UIPopupList>(Go("Animations", anim)));
		var next = Button("Next", anim, 120, 0, atlas);
		var prev = Button("Prev", anim, -120, 0, atlas);
		Add<NextAnimationButton>(next, b => b.Controller = animList);
		Add<PrevAnimationButton>(prev, b => b.Controller = animList);
		Add<VisibleIfAnimationsAvailable>(anim, v => { v.Controller = animList; v.Target = next; });
		Add<VisibleIfAnimationsAvailable>(anim, v => { v.Controller = animList; v.Target = prev; });
		ws.AnimationController = animList;

		// Options panel (its tween rests per PrepareOptionsMenu's Start).
		var options = Go("Options", ui);
		var optionsTween = Slide(options, new Vector3(600, 0, 0), new Vector3(300, 0, 0), false);
		var language = Popup("Language", options, 200, "English", "日本語");
		var languageName = Label("Language Name", options, "", 150, 200);
		// The Moving Light checkbox enables or disables the two light behaviours. Clear Meshes has
		// no targets and is handed to EntityListPopulator as ClearCheckbox.
		var movingLight = Toggle("Moving Light", options, 170, paceX, paceZ);
		var clearMeshes = Toggle("Clear Meshes", options, 140);
		// Camera mode and Y axis items are keys; Program's set command also accepts their
		// localized text.
		var cameraMode = Popup("Camera Mode", options, 110, "Popup_CameraMode_Orbit", "Popup_CameraMode_WASD");
		var sensitivity = Add<UISlider>(Go("Mouse Sensitivity", options, 0, 80));
		var yAxis = Popup("Y Axis", options, 50, "Popup_YAxis_Normal", "Popup_YAxis_Flipped");
		var iconOptions = Go("Icon Options", options, 0, 0);
		// All Icons activates or deactivates the whole Icons object, and the six checkboxes below
		// it each control one icon root, spaced 30 apart downward. iconNames and iconRoots share
		// one order (Entity, Audio, Object, Light, Particles, Other), which is also the order in
		// which the icon checkboxes are handed to PrepareOptionsMenu, so the three must be
		// reordered together.
		var allIcons = Toggle("All Icons", iconOptions, 0, icons);
		var iconToggles = new UIToggle[6];
		var iconNames = new[] { "Entity Icons", "Audio Icons", "Object Icons", "Light Icons", "Particles Icons", "Other Icons" };
		var iconRoots = new[] { ws.EntityIconsRoot, ws.AudioIconsRoot, ws.ObjectIconsRoot, ws.LightIconsRoot, ws.ParticlesIconsRoot, ws.OtherIconsRoot };
		for (int i = 0; i < 6; i++)
			iconToggles[i] = Toggle(iconNames[i], iconOptions, -30 * (i + 1), iconRoots[i].gameObject);
		// About starts inactive; About Button activates it and its Close button deactivates it
		// again.
		var about = Inactive(Go("About", options, 0, -260));
		Label("Text", about, "Browses the game's packed data.");
		Add<SetActiveOnClick>(Button("Close", about, 0, -30, atlas), s => { s.Target = about; s.Active = false; });
		Add<ActivateOnClick>(Button("About Button", options, 0, -230, atlas), a => { a.Target = about; a.SetActive = true; });

		// Entity list: the entry template (a root holding one entry), grid, scroll bar and display popup.
		var list = Go("Entity List", ui);
		// The list rests hidden at x -800 and slides to -400.
		var listTween = Slide(list, new Vector3(-800, 0, 0), new Vector3(-400, 0, 0), true);
		var grid = Add<UIGrid>(Go("Grid", list), g => g.cellHeight = 30f);
		var scrollBar = Add<UIScrollBar>(Go("Scroll Bar", list, 200, 0));
		var display = Popup("Display", list, 40, "Popup_Display_Maps", "Popup_Display_Characters", "Popup_Display_Objects");
		// The template is a root holding one Entry and is kept under the inactive Templates
		// object. The entry's components share entryLabel and the select button.
		var entryTemplate = Go("Entity Template", templates);
		var entry = Go("Entry", entryTemplate);
		Add<BoxCollider>(entry, c => c.size = new Vector3(300, 30, 1));
		var entryLabel = Label("Label", entry, "");
		var select = Add<EntitySelectButton>(entry, s => { s.DelayBeforeLoad = 0.25f; s.NameLabel = entryLabel; });
		Add<EntityHydrator>(entry, h => { h.NameLabel = entryLabel; h.SelectButton = select; });
		var highlight = Add<UISprite>(Inactive(Go("Highlight", entry)), s => s.spriteName = "highlight").gameObject;
		Add<HighlightSelectedElementButton>(entry, h => { h.SelectButton = select; h.HighlightObject = highlight; });
		Add<ScrollVirtualList>(entry, s => s.Group = 0);
		var populator = Add<EntityListPopulator>(list, p =>
		{
			p.EntityTemplate = entryTemplate;
			p.ListTweener = listTween;
			// The 300 by 300 boundaries widget sits on the list object itself.
			p.EntityListBoundaries = Add<UIWidget>(list, w => { w.width = 300; w.height = 300; });
			p.EntityGrid = grid;
			p.Scrollbar = scrollBar;
			p.ClearCheckbox = clearMeshes;
		});
		// Links the Display popup to the populator.
		Add<SetActiveElementListOnSelect>(display.gameObject, s => { s.PopupList = display; s.ListPopulator = populator; });

		// Help panel: what the camera modes do.
		var help = Go("Help", ui);
		// Help rests hidden at x 600 and slides to 300, at y -300.
		var helpTween = Slide(help, new Vector3(600, -300, 0), new Vector3(300, -300, 0), true);
		var orbitHelp = Label("Orbit Help", help, "Right drag: orbit. Middle drag: pan. Wheel: zoom.").gameObject;
		// Orbit help is shown and WASD help starts inactive, matching the orbit default;
		// SetCameraModeFromPopup is handed both.
		var wasdHelp = Inactive(Label("WASD Help", help, "Right drag: look. W A S D: move. E/Q: up/down. Shift: faster.").gameObject);

		// Menu bar.
		var menu = Go("Menu", ui, 0, 360);
		var modes = new[] { Workspace.ElementMode.Map, Workspace.ElementMode.Character, Workspace.ElementMode.Object };
		for (int i = 0; i < 3; i++)
		{
			// modes and the button names are paired by the index i.
			var mode = modes[i];
			Add<SetElementModeOnClick>(MenuButton(new[] { "Maps", "Characters", "Objects" }[i], menu, -450 + 130 * i, atlas), s => s.SetToMode = mode);
		}
		var optionsButton = MenuButton("Options", menu, 0, atlas);
		var helpButton = MenuButton("Help", menu, 130, atlas);
		// Each menu button plays its own panel's tween, and the two MutuallyExclusiveMenu
		// components point at each other's tween and button.
		Add<UIPlayTween>(optionsButton, p => p.tweenTarget = options);
		Add<UIPlayTween>(helpButton, p => p.tweenTarget = help);
		Add<MutuallyExclusiveMenu>(optionsButton, m => { m.MyTween = optionsTween; m.OtherTween = helpTween; m.OtherButton = helpButton; });
		Add<MutuallyExclusiveMenu>(helpButton, m => { m.MyTween = helpTween; m.OtherTween = optionsTween; m.OtherButton = optionsButton; });
		// A second UIButtonSprites with the open sprites starts disabled. ToggleBehaviourWithTween
		// uses it for the forward direction and uses the UIButtonSprites found by GetComponent for
		// the reverse.
		var openLook = Add<UIButtonSprites>(optionsButton, b => { b.Target = optionsButton.GetComponent<UISprite>(); b.Atlas = atlas; b.Normal = "button_open"; b.Hover = "button_open_hover"; b.Pressed = "button_open_pressed"; });
		openLook.enabled = false;
		Add<ToggleBehaviourWithTween>(optionsButton, t => { t.Tween = optionsTween; t.ForwardEnabledBehaviour = openLook; t.ReverseEnabledBehaviour = optionsButton.GetComponent<UIButtonSprites>(); });
		Add<FocusButton>(MenuButton("Focus", menu, 260, atlas));
		Add<SaveButton>(MenuButton("Save", menu, 390, atlas));
		Add<QuitButton>(MenuButton("Quit", menu, 520, atlas));
		// CloseAllMenus on the full-screen background lists both sliding menus with their buttons.
		Add<CloseAllMenus>(bg, c => c.Menus = new[]
		{
			new CloseAllMenus.MenuData { Tween = optionsTween, Button = optionsButton },
			new CloseAllMenus.MenuData { Tween = helpTween, Button = helpButton },
		});

		// What each element mode slides in and shows.
		Add<TweenByElementMode>(ui, t => t.ModeTweens = new[]
		{
			new TweenByElementMode.ModeTween { Mode = Workspace.ElementMode.Map, Tween = listTween },
			new TweenByElementMode.ModeTween { Mode = Workspace.ElementMode.Character, Tween = listTween },
			new TweenByElementMode.ModeTween { Mode = Workspace.ElementMode.Object, Tween = listTween },
			new TweenByElementMode.ModeTween { Mode = Workspace.ElementMode.Character, Tween = animTween },
			new TweenByElementMode.ModeTween { Mode = Workspace.ElementMode.Map, Tween = animTween, Forward = false },
			new TweenByElementMode.ModeTween { Mode = Workspace.ElementMode.Object, Tween = animTween, Forward = false },
		});
		// The icon options are active only in Map mode.
		Add<ActiveByElementMode>(ui, a => a.ModeActives = new[]
		{
			new ActiveByElementMode.ModeActive { Mode = Workspace.ElementMode.Map, Target = iconOptions, Active = true },
			new ActiveByElementMode.ModeActive { Mode = Workspace.ElementMode.Character, Target = iconOptions, Active = false },
			new ActiveByElementMode.ModeActive { Mode = Workspace.ElementMode.Object, Target = iconOptions, Active = false },
		});

		// Feedback line.
		var feedback = Go("Feedback", ui, 0, -380);
		// Feedback text times out after 5 s. The visibility component watches the same label with
		// a relative movement of 40 upward.
		var feedbackLabel = Label("Label", feedback, "");
		Add<FeedbackListener>(feedback, f => { f.Label = feedbackLabel; f.FeedbackTimeout = 5f; });
		Add<FeedbackLabelVisibility>(feedback, f => { f.WatchLabel = feedbackLabel; f.RelativeMovement = new Vector3(0, 40, 0); });

		// The options' listeners, then the menu that restores the options (so restored values reach them).
		Add<SetLanguageFromPopup>(language.gameObject, s => s.TargetPopup = language);
		Add<SetLabelToLanguageName>(languageName.gameObject, s => s.Label = languageName);
		var slider = Add<MouseSensitivitySlider>(sensitivity.gameObject, m => m.Slider = sensitivity);
		Add<SetCameraModeFromPopup>(cameraMode.gameObject, s => { s.TargetPopup = cameraMode; s.SensitivitySlider = slider; s.EditorHelp = orbitHelp; s.WASDHelp = wasdHelp; });
		Add<SetYAxisFromPopup>(yAxis.gameObject, s => s.TargetPopup = yAxis);
		// The reset defaults are the orbit camera, the normal Y axis, every listed checkbox on and
		// a sensitivity of 1.
		Add<ResetToDefaultsButton>(Button("Reset", options, 0, -200, atlas), r =>
		{
			r.Popups = new[]
			{
				new ResetToDefaultsButton.PopupEntry { Popup = cameraMode, Value = "Popup_CameraMode_Orbit" },
				new ResetToDefaultsButton.PopupEntry { Popup = yAxis, Value = "Popup_YAxis_Normal" },
			};
			// This makes nine entries, all true: Moving Light, Clear Meshes, All Icons and the six
			// icon checkboxes.
			r.Toggles = new[] { movingLight, clearMeshes, allIcons }.Concat(iconToggles).Select(t => new ResetToDefaultsButton.ToggleEntry { Toggle = t, Value = true }).ToArray();
			r.Sliders = new[] { new ResetToDefaultsButton.SliderEntry { Slider = sensitivity, Value = 1f } };
		});
		// PrepareOptionsMenu is handed the options tween and every option control except the
		// Language Name label and the buttons.
		Add<PrepareOptionsMenu>(options, p =>
		{
			p.OptionsTweener = optionsTween;
			p.LanguagePopup = language;
			p.MovingLightCheckbox = movingLight;
			p.ClearMeshesCheckbox = clearMeshes;
			p.CameraModePopup = cameraMode;
			p.MouseSensitivitySlider = sensitivity;
			p.YAxisFlippedPopup = yAxis;
			p.AllIconsCheckbox = allIcons;
			p.EntityIconsCheckbox = iconToggles[0];
			p.AudioIconsCheckbox = iconToggles[1];
			p.ObjectIconsCheckbox = iconToggles[2];
			p.LightIconsCheckbox = iconToggles[3];
			p.ParticlesIconsCheckbox = iconToggles[4];
			p.OtherIconsCheckbox = iconToggles[5];
		});
	}

	/// <summary>
	/// Builds a Button with the atlas, plus a UIButtonSprites that switches its sprite between
	/// button, button_hover and button_pressed; menu buttons sit at y 0 in the menu bar.
	/// </summary>
	static GameObject MenuButton(string name, GameObject menu, float x, UIAtlas atlas)
	{
		var b = Button(name, menu, x, 0, atlas);
		Add<UIButtonSprites>(b, s => { s.Target = b.GetComponent<UISprite>(); s.Atlas = atlas; s.Normal = "button"; s.Hover = "button_hover"; s.Pressed = "button_pressed"; });
		return b;
	}
}

// The host's part that the engine's player would be: registers the two scenes, builds the first one, then
// takes each line of standard input as the player's input (see README) and runs frames, until the
// application quits or the input ends. Command-line arguments reach the application unchanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Program
{
	/// <summary>
	/// Numbers in commands and in the dump use the invariant culture, so "0.5" parses and prints
	/// the same under any system locale.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	/// <summary>
	/// Press, hover and scroll messages pass silently when no component handles them; OnClick and
	/// the send command leave this option out and use SendMessage's default options instead.
	/// </summary>
	const SendMessageOptions Optional = SendMessageOptions.DontRequireReceiver;

	// The project's input settings: the keys behind the camera's named buttons.
	static readonly Dictionary<KeyCode, string> KeyButtons = new Dictionary<KeyCode, string>
	{
		{ KeyCode.W, "Camera W" }, { KeyCode.A, "Camera A" }, { KeyCode.S, "Camera S" }, { KeyCode.D, "Camera D" },
		{ KeyCode.E, "Camera Up" }, { KeyCode.Q, "Camera Down" }, { KeyCode.LeftShift, "Camera Increase Speed" },
	};

	static void Main()
	{
		Scenes.Register();
		// EXAMPLE_FIRST_SCENE, when set, names the scene built first in place of the start scene,
		// for example Workspace.
		Player.LoadScene(System.Environment.GetEnvironmentVariable("EXAMPLE_FIRST_SCENE") ?? Scenes.StartScene);
		string line;
		// QuitRequested is checked before reading, so no further line is consumed once quitting
		// was asked for; a null line means the input has ended.
		while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with '#' are skipped without an echo and without a
			// frame.
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			// Time.time is taken before the command so the step below can tell whether the command
			// ran frames: after "frames 3" the time has moved and no extra frame runs, while after
			// "click" it has not, so one frame follows, as it also does after a command that
			// failed.
			float frame = Time.time;
			// A failing command, such as an unknown path or a number that does not parse, prints
			// its message and the loop goes on with the next line.
			try { Run(Words(line)); }
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			if (Time.time == frame && !Player.QuitRequested) Player.Frame();
		}
		// Quitting destroys every object, as the player does (OnDestroy handlers save their state).
		Player.Reset();
	}

	// Runs one command; after it, one frame runs unless the command ran frames.
	static void Run(List<string> w)
	{
		// w[0] is the command and the remaining words are its arguments.
		var args = w.Skip(1).ToList();
		switch (w[0])
		{
			case "frames": Player.Frames(int.Parse(args[0], Inv)); return;
			case "wait": if (!Player.Wait()) Console.WriteLine("wait: still busy"); return;
			// A click replays a press and release as the UI toolkit's messages: OnPress true,
			// OnPress false, then OnClick. Only objects active in the hierarchy can be clicked.
			case "click":
			{
				var go = Find(args);
				if (!go.activeInHierarchy) throw new ArgumentException(Path(go) + " is not active");
				go.SendMessage("OnPress", true, Optional);
				go.SendMessage("OnPress", false, Optional);
				go.SendMessage("OnClick");
				return;
			}
			case "send":
			{
				// The object path and the method are told apart by trying the longest path first:
				// for "send Workspace UI Foo true", "Workspace UI Foo" names nothing but
				// "Workspace UI" does, so Foo is sent with the bool true.
				var (go, rest) = FindPrefix(args);
				if (rest.Count > 1) go.SendMessage(rest[0], Arg(string.Join(" ", rest.Skip(1))));
				else go.SendMessage(rest[0]);
				return;
			}
			case "set": { var (go, rest) = FindPrefix(args); Set(go, string.Join(" ", rest)); return; }
			case "gui": Player.ClickGui(string.Join(" ", args)); return;
			case "mouse":
				Player.SetMousePosition(new Vector3(F(args[0]), F(args[1]), 0));
				// A button state is set only when both an index and a state follow the position;
				// "mouse 10 20" just moves the pointer.
				if (args.Count > 3) Player.SetMouseButton(int.Parse(args[2], Inv), B(args[3]));
				return;
			case "key":
			{
				// Key names match KeyCode ignoring case; a key that is not in KeyButtons parses
				// but changes nothing.
				var key = Enum.Parse<KeyCode>(args[0], true);
				if (KeyButtons.TryGetValue(key, out var button)) Player.SetButton(button, B(args[1]));
				return;
			}
			case "screen": Player.SetScreenSize(int.Parse(args[0], Inv), int.Parse(args[1], Inv)); return;
			case "axis":
			{
				// The last word is the value and everything before it is the axis name, so "axis
				// Mouse ScrollWheel -1" sets the axis "Mouse ScrollWheel" to -1.
				string name = string.Join(" ", args.Take(args.Count - 1));
				float v = F(args[args.Count - 1]);
				Player.SetAxis(name, v);
				// The UI toolkit sends the wheel to the object under the pointer.
				if (name == "Mouse ScrollWheel" && v != 0 && UICamera.hoveredObject != null)
					UICamera.hoveredObject.SendMessage("OnScroll", v, Optional);
				return;
			}
			case "hover":
			{
				// With no arguments the hover is cleared. The previous object gets OnHover false
				// before the new one gets OnHover true.
				var go = args.Count == 0 ? null : Find(args);
				if (UICamera.hoveredObject != null) UICamera.hoveredObject.SendMessage("OnHover", false, Optional);
				UICamera.hoveredObject = go;
				if (go != null) go.SendMessage("OnHover", true, Optional);
				return;
			}
			case "dump":
				// With no path, every root is dumped together with its whole subtree.
				foreach (var g in args.Count == 0 ? Player.Roots : new[] { Find(args) }) Dump(g, 0, "");
				return;
			case "quit": Application.Quit(); return;
			default: throw new ArgumentException("unknown command " + w[0]);
		}
	}

	// Words split at spaces; double quotes keep spaces inside one word.
	static List<string> Words(string line)
	{
		var words = new List<string>();
		var word = new System.Text.StringBuilder();
		bool quoted = false, any = false;
		foreach (char c in line + " ")
		{
			if (c == '"') { quoted = !quoted; any = true; }
			else if (c == ' ' && !quoted) { if (any || word.Length > 0) words.Add(word.ToString()); word.Clear(); any = false; }
			else word.Append(c);
		}
		return words;
	}

	static float F(string s) => float.Parse(s, Inv);
	/// <summary>
	/// Accepts true, 1 or down as true and false, 0 or up as false, so key and button states can be
	/// written either way; any other text throws.
	/// </summary>
	static bool B(string s) => s == "true" || s == "1" || s == "down" || (s == "false" || s == "0" || s == "up" ? false : throw new ArgumentException("not true/false: " + s));
	/// <summary>
	/// A send argument becomes a bool for exactly true or false, a float when it parses as one in
	/// the invariant culture, and otherwise stays a string: "0.5" gives 0.5f and "Maps" gives
	/// "Maps".
	/// </summary>
	static object Arg(string s) => s == "true" || s == "false" ? s == "true" : float.TryParse(s, NumberStyles.Float, Inv, out var f) ? f : (object)s;

	// A path: names joined by '/' from a root; "Name[i]" picks the i-th of siblings sharing the name.
	static GameObject Resolve(string path)
	{
		IEnumerable<GameObject> level = Player.Roots;
		GameObject found = null;
		foreach (var part in path.Split('/'))
		{
			var siblings = level.ToList();
			found = siblings.FirstOrDefault(g => g.name == part);
			int open = part.LastIndexOf('[');
			if (found == null && open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out int i))
				found = siblings.Where(g => g.name == part.Substring(0, open)).Skip(i).FirstOrDefault();
			if (found == null) return null;
			level = Children(found);
		}
		return found;
	}

	/// <summary>
	/// Children are listed in transform order, which is the order both Resolve's indices and Dump's
	/// suffixes count in.
	/// </summary>
	static IEnumerable<GameObject> Children(GameObject g) => Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).gameObject);

	/// <summary>
	/// Words are joined with single spaces, so a path containing spaces works unquoted, as in
	/// "click Workspace UI/Menu/Options".
	/// </summary>
	static GameObject Find(List<string> words) =>
		Resolve(string.Join(" ", words)) ?? throw new ArgumentException("no object at " + string.Join(" ", words));

	// The longest leading words that name an object, and the words after them.
	static (GameObject, List<string>) FindPrefix(List<string> words)
	{
		// n starts one short of the word count, so at least one word always remains for the method
		// or the value; with fewer than two words nothing is tried and the lookup throws.
		for (int n = words.Count - 1; n > 0; n--)
		{
			var go = Resolve(string.Join(" ", words.Take(n)));
			if (go != null) return (go, words.Skip(n).ToList());
		}
		throw new ArgumentException("no object in " + string.Join(" ", words));
	}

	/// <summary>
	/// Builds the slash path used in messages. It carries no [i] indices, so among same-named
	/// siblings it reads as the first one.
	/// </summary>
	static string Path(GameObject g) => (g.transform.parent == null ? "" : Path(g.transform.parent.gameObject) + "/") + g.name;

	// Changes a popup (by item or its shown text), toggle, slider or scroll bar as a user does.
	static void Set(GameObject go, string value)
	{
		// A popup matches an exact item first and then an item whose localized text equals the
		// value, so both a key such as Popup_CameraMode_WASD and its shown text work; when neither
		// matches, the error lists the items. Sliders and scroll bars are both set through
		// UIProgressBar's value.
		if (go.GetComponent<UIPopupList>() is UIPopupList p)
			p.value = p.items.FirstOrDefault(i => i == value) ?? p.items.FirstOrDefault(i => Localization.Get(i) == value)
				?? throw new ArgumentException($"no item \"{value}\" in {string.Join(", ", p.items)}");
		else if (go.GetComponent<UIToggle>() is UIToggle t) t.value = B(value);
		else if (go.GetComponent<UIProgressBar>() is UIProgressBar b) b.value = F(value);
		else throw new ArgumentException(Path(go) + " has no popup, toggle, slider or scroll bar");
	}

	/// <summary>
	/// Prints an indented tree. Each object is shown with its local position and rotation, with its
	/// scale only when that is not one, then its components other than Transform with their state,
	/// then its children. Children sharing a name get the [i] suffix Resolve reads, counted in the
	/// same sibling order, so a dumped name can be used in a path.
	/// </summary>
	static void Dump(GameObject g, int depth, string suffix)
	{
		var t = g.transform;
		string pad = new string(' ', depth * 2);
		Console.WriteLine($"{pad}{g.name}{suffix}{(g.activeSelf ? "" : " (inactive)")}  pos {V(t.localPosition)} rot {V(t.localEulerAngles)}"
			+ (t.localScale == Vector3.one ? "" : " scale " + V(t.localScale)));
		foreach (var c in g.GetComponents<Component>().Where(c => !(c is Transform)))
		{
			string state = State(c);
			Console.WriteLine($"{pad}  - {c.GetType().Name}{(c is Behaviour b && !b.enabled ? " (disabled)" : "")}{(state == "" ? "" : ": " + state)}");
		}
		var children = Children(g).ToList();
		foreach (var ch in children)
		{
			var same = children.Where(x => x.name == ch.name).ToList();
			Dump(ch, depth + 1, same.Count > 1 ? $"[{same.IndexOf(ch)}]" : "");
		}
	}

	/// <summary>
	/// Adding 0f turns -0 into 0, so a zero coordinate never prints as -0; at most three decimals
	/// are kept.
	/// </summary>
	static string V(Vector3 v) => string.Format(Inv, "({0:0.###}, {1:0.###}, {2:0.###})", v.x + 0f, v.y + 0f, v.z + 0f);
	static string C(Color c) => string.Format(Inv, "({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);

	/// <summary>
	/// The first matching case wins, so a type must come before any type it derives from, as
	/// SkinnedMeshRenderer comes before Renderer; components with no case print no state.
	/// </summary>
	static string State(Component c)
	{
		switch (c)
		{
			case UILabel l: return $"\"{l.text}\" color {C(l.color)}";
			case UISprite s: return $"{s.spriteName} {s.width}x{s.height}";
			case UIWidget w: return $"{w.width}x{w.height}";
			case UIPopupList p: return $"\"{p.value}\" of [{string.Join(", ", p.items)}]";
			case UIToggle t: return t.value ? "on" : "off";
			case UIProgressBar b: return (b.value + 0f).ToString("0.###", Inv);
			case UITweener tw: return string.Format(Inv, "factor {0:0.##} {1}", tw.tweenFactor, tw.amountPerDelta > 0 ? "forward" : "reverse");
			case Camera cam: return "background " + C(cam.backgroundColor);
			case BoxCollider box: return "size " + V(box.size);
			case MeshFilter f: return Mesh(f.sharedMesh);
			case SkinnedMeshRenderer r: return $"{Mesh(r.sharedMesh)}, {r.bones.Length} bones, {Materials(r)}";
			case Renderer r: return Materials(r);
			case Workspace ws: return "mode " + ws.Mode;
			case AnimationListController a: return a.AnimationCount + " animations";
			case VersionCheck v: return "version " + v.CurrentVersion;
			default: return "";
		}
	}

	/// <summary>
	/// Sums the index counts of all submeshes; a missing mesh prints "no mesh".
	/// </summary>
	static string Mesh(Mesh m) => m == null ? "no mesh" :
		$"{m.vertexCount} vertices, {Enumerable.Range(0, m.subMeshCount).Sum(i => m.GetIndices(i).Length)} indices";

	/// <summary>
	/// Only these texture properties are listed, and only the ones a material has a texture for.
	/// </summary>
	static readonly string[] TextureSlots = { "_MainTex", "_BumpMap", "_BumpDetail", "_SpecMap", "_LightMap" };

	/// <summary>
	/// Gives one entry per shared material slot, joined by semicolons; an empty slot prints "no
	/// material".
	/// </summary>
	static string Materials(Renderer r) => string.Join("; ", r.sharedMaterials.Select(m => m == null ? "no material" :
		$"shader {m.shader?.name} textures [{string.Join(", ", TextureSlots.Where(s => m.GetTexture(s) != null).Select(s => s + "=" + m.GetTexture(s).name))}]"));
}

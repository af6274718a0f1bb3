// Stand-in for the game engine's services: Time, Debug, Gizmos, Application, PlayerPrefs (a plain text file),
// Resources (files beside the program), TextAsset, WWW (background fetch), Input, Screen and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		const float Step = 1f / 60f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// In Unity these times follow the real clock; here each Advance moves all three by a fixed
		/// sixtieth of a second, so realtimeSinceStartup stays equal to time.
		/// </summary>
		internal static void Advance() { deltaTime = Step; time += Step; realtimeSinceStartup += Step; }
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class Application
	{
		public static bool isEditor => false;
		/// <summary>
		/// Unity's dataPath names the game's data folder; this stub gives the program's own folder
		/// without a trailing separator.
		/// </summary>
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		/// <summary>
		/// Unity's Quit ends the player; here it only sets Player.QuitRequested.
		/// </summary>
		public static void Quit() => Player.QuitRequested = true;
		public static void LoadLevel(string name) => Player.RequestLevel(name);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => Player.RequestAdditive(name);
	}

	public static class PlayerPrefs
	{
		static string loadedPath;
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		static Dictionary<string, string> Values
		{
			get
			{
				var path = Path.GetFullPath(System.Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != "" ? p : "playerprefs.txt");
				if (path == loadedPath) return values;
				loadedPath = path;
				values.Clear();
				if (File.Exists(path))
					foreach (var line in File.ReadAllLines(path))
					{
						int i = line.IndexOf('=');
						if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
					}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			// Unity writes PlayerPrefs to disk on quit or on PlayerPrefs.Save; this stub rewrites
			// the whole file after every set and after DeleteAll.
			Save();
		}

		static void Save()
		{
			var v = Values;
			File.WriteAllLines(loadedPath, v.Select(kv => kv.Key + "=" + kv.Value));
		}
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) =>
			Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
		public byte[] bytes => data;
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			var basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (!typeof(Texture).IsAssignableFrom(type))
				foreach (var ext in new[] { ".txt", ".bytes" })
					if (File.Exists(basePath + ext)) return new TextAsset(File.ReadAllBytes(basePath + ext)) { name = Path.GetFileName(path) };
			// The application's art is not shipped: anything else that may be a texture loads as a blank one.
			return type.IsAssignableFrom(typeof(Texture2D)) ? new Texture2D(4, 4) { name = Path.GetFileName(path) } : null;
		}
	}

	public sealed class WWW : YieldInstruction
	{
		static readonly HttpClient http = new HttpClient();
		internal static int inFlight, ended; // fetches running, and fetches ended so far
		volatile bool done;
		volatile float fraction;
		byte[] data = Array.Empty<byte>();
		public string error { get; private set; }
		public bool isDone => done;
		public float progress { get => done ? 1f : fraction; private set => fraction = value; }
		public byte[] bytes => data;
		public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');

		public WWW(string url)
		{
			Interlocked.Increment(ref inFlight);
			Task.Run(async () =>
			{
				try
				{
					var uri = new Uri(url);
					if (uri.IsFile) data = await File.ReadAllBytesAsync(uri.LocalPath);
					else
					{
						using var r = await http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
						if (!r.IsSuccessStatusCode) error = $"{(int)r.StatusCode} {r.ReasonPhrase}";
						long total = r.Content.Headers.ContentLength ?? 0;
						using var s = await r.Content.ReadAsStreamAsync();
						var ms = new MemoryStream();
						var buf = new byte[65536];
						for (int n; (n = await s.ReadAsync(buf)) > 0;)
						{
							ms.Write(buf, 0, n);
							if (total > 0) progress = (float)ms.Length / total;
						}
						data = ms.ToArray();
					}
				}
				catch (Exception e) { error = e.Message; }
				done = true;
				Interlocked.Increment(ref ended);
				Interlocked.Decrement(ref inFlight);
			});
		}

		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public struct Touch
	{
		public int tapCount { get; }
	}

	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
		internal static readonly bool[] mouse = new bool[3];
		static bool[] mouseNow = new bool[3], mouseLast = new bool[3];

		public static Vector3 mousePosition { get; internal set; }
		public static Touch[] touches => Array.Empty<Touch>();

		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
		public static bool GetButton(string name) => buttons.TryGetValue(name, out var v) && v;
		public static bool GetMouseButton(int button) => mouseNow[button];
		public static bool GetMouseButtonUp(int button) => !mouseNow[button] && mouseLast[button];

		// The host's mouse buttons set between frames are this frame's state; the previous frame's gives Up.
		internal static void BeginFrame()
		{
			mouseLast = mouseNow;
			mouseNow = (bool[])mouse.Clone();
		}

		internal static void Reset()
		{
			axes.Clear(); buttons.Clear();
			Array.Clear(mouse); mouseNow = new bool[3]; mouseLast = new bool[3];
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static bool lockCursor { get; set; }
		internal static void Reset() { width = 1024; height = 768; lockCursor = false; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type m_Type0;
		/// <summary>
		/// Unity's RequireComponent also has constructors taking two or three types; this stub
		/// takes only one.
		/// </summary>
		public RequireComponent(Type type) { m_Type0 = type; }
	}
}

// Stand-in for the game engine's player: the registry of live objects, the lifecycle calls, coroutines,
// cloning, destruction, scene loading and the frame loop a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Behaviour> pendingActivation = new List<Behaviour>();
		static readonly List<(AsyncOperation op, string name)> asyncLoads = new List<(AsyncOperation, string)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static int building, inBuild, endedSeen;
		static bool inFrame;
		static string pendingLevel;
		internal static int frameCount;
		internal static string clickText;

		public static bool QuitRequested { get; internal set; }
		public static IEnumerable<GameObject> Roots => objects.Where(g => g.transform.parent == null).ToList();

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static void LoadScene(string name) => LoadLevelNow(name);

		public static void Build(Action build)
		{
			inBuild++;
			try
			{
				building++;
				try { build(); }
				finally { building--; }
				if (building > 0) return;
				while (pendingActivation.Count > 0)
				{
					var list = pendingActivation.ToList();
					pendingActivation.Clear();
					foreach (var b in list) Activate(b);
				}
			}
			finally { inBuild--; }
		}

		// Nothing left to resume: no coroutine, load or fetch, and a frame has begun since the last fetch ended,
		// so the scripts that poll a fetch have read its answer.
		static bool Idle => coroutines.Count == 0 && asyncLoads.Count == 0 && pendingLevel == null && WWW.inFlight == 0
			&& WWW.ended == endedSeen && !behaviours.Any(b => b.onEnabled && !b.started);

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static bool Wait(int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (Idle) return true;
				if (WWW.inFlight > 0) Thread.Sleep(2);
				Frame();
			}
			return Idle;
		}

		public static void Frame()
		{
			inFrame = true;
			try
			{
				frameCount++;
				endedSeen = WWW.ended;
				Time.Advance();
				Input.BeginFrame();
				foreach (var (op, name) in asyncLoads.ToList())
				{
					asyncLoads.Remove((op, name));
					BuildScene(name);
					op.progress = 1f;
					op.isDone = true;
				}
				foreach (var b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
				// FixedUpdate runs exactly once per frame here, right after the Start calls,
				// unlike Unity, which runs it zero or more times per frame according to the fixed
				// timestep.
				foreach (var b in Live()) if (b.started) Call(b, "FixedUpdate");
				foreach (var b in Live()) if (b.started) Call(b, "Update");
				RunCoroutines(false);
				foreach (var b in Live()) if (b.started) Call(b, "LateUpdate");
				GUI.Pass();
				RunCoroutines(true);
				while (destroyQueue.Count > 0)
				{
					var o = destroyQueue[0];
					destroyQueue.RemoveAt(0);
					DestroyNow(o);
				}
			}
			finally { inFrame = false; }
			if (pendingLevel != null) LoadLevelNow(pendingLevel);
		}

		internal static IEnumerable<MonoBehaviour> Live() => behaviours.ToList().Where(b => b && b.onEnabled);

		public static void ClickGui(string text) => clickText = text;
		public static void SetAxis(string name, float v) => Input.axes[name] = v;
		public static void SetButton(string name, bool down) => Input.buttons[name] = down;
		public static void SetMouseButton(int button, bool down) => Input.mouse[button] = down;
		public static void SetMousePosition(Vector3 p) => Input.mousePosition = p;
		public static void SetScreenSize(int w, int h) { Screen.width = w; Screen.height = h; }

		public static void Reset()
		{
			// OnDestroy handlers may create objects (a singleton's Instance); those go too.
			for (int i = 0; i < 10 && objects.Count > 0; i++)
				foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			foreach (var g in objects)
			{
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			pendingActivation.Clear();
			asyncLoads.Clear();
			building = inBuild = 0;
			endedSeen = WWW.ended;
			clickText = null;
			pendingLevel = null;
			frameCount = 0;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
		}

		// --- lifecycle ---

		// The instance method of that name and parameter count, private ones and those of base classes too.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			if (methodCache.TryGetValue((type, name, parameters), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
			return methodCache[(type, name, parameters)] = m;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			catch (ArgumentException e) { Debug.LogException(e); return null; }
		}

		internal static void Call(Behaviour b, string name)
		{
			if (!(b is MonoBehaviour mb) || !mb) return;
			var m = FindMethod(b.GetType(), name, 0);
			if (m != null && Invoke(b, m, null) is IEnumerator e) StartCoroutine(mb, e);
		}

		internal static void Activate(Behaviour b)
		{
			if (building > 0) { if (!pendingActivation.Contains(b)) pendingActivation.Add(b); return; }
			if (!b || !b.go.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b && b.isEnabled && !b.onEnabled && b.go.activeInHierarchy) { b.onEnabled = true; Call(b, "OnEnable"); }
		}

		internal static void Deactivate(Behaviour b, bool stopCoroutines)
		{
			if (stopCoroutines && b is MonoBehaviour mb) StopCoroutines(mb);
			if (!b.onEnabled) return;
			b.onEnabled = false;
			Call(b, "OnDisable");
		}

		// Runs a change of activeSelf or parent, then calls OnEnable/OnDisable where activeInHierarchy changed.
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			var sub = go.Subtree().ToList();
			var before = sub.Select(g => g.activeInHierarchy).ToList();
			change();
			for (int i = 0; i < sub.Count; i++)
			{
				bool now = sub[i].activeInHierarchy;
				if (now == before[i]) continue;
				foreach (var b in sub[i].components.OfType<Behaviour>().ToList())
					if (now) Activate(b); else Deactivate(b, true);
			}
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more)
			{
				c.done = true;
				coroutines.Remove(c);
				foreach (var p in coroutines.Where(p => p.waitingFor == c).ToList()) Step(p);
				return;
			}
			var w = c.routine.Current;
			if (w is IEnumerator nested) w = StartCoroutine(c.owner, nested);
			c.waitingFor = w;
			c.yieldFrame = frameCount;
			if (w is WaitForSeconds s) c.resumeTime = Time.time + s.seconds;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.waitingFor is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (c.waitingFor)
			{
				case WaitForSeconds _: return Time.time >= c.resumeTime;
				case Coroutine n: return n.done;
				case AsyncOperation op: return op.isDone;
				case WWW w: return w.isDone;
				default: return c.yieldFrame < frameCount;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToList())
				if (!c.done && Ready(c, endOfFrame)) Step(c);
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner)) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		// --- destruction and cloning ---

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				var sub = go.Subtree().ToList();
				foreach (var g in sub)
					foreach (var b in g.components.OfType<Behaviour>().ToList()) Deactivate(b, true);
				foreach (var g in sub)
					foreach (var c in g.components.ToList()) DestroyComponent(c);
				foreach (var g in sub)
				{
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parentT?.children.Remove(go.transform);
			}
			else if (o is Component c && !(c is Transform)) DestroyComponent(c);
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b)
			{
				Deactivate(b, true);
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
			if (!(c is Transform)) c.go.components.Remove(c);
			if (c is MonoBehaviour mb) behaviours.Remove(mb);
		}

		internal static Object Clone(Object original, Action<Transform> place)
		{
			var src = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			if (place != null) place(root.transform);
			else { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
			foreach (var b in root.Subtree().SelectMany(g => g.components.OfType<Behaviour>()).ToList()) Activate(b);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { active = src.active, tag = src.tag, hideFlags = src.hideFlags };
			var t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			map[src] = go;
			map[src.transform] = t;
			foreach (var c in src.components.Skip(1)) map[c] = go.AddComponentRaw(c.GetType());
			foreach (var ch in src.transform.children) CloneTree(ch.gameObject, t, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).isEnabled = sb.isEnabled;
			// Every instance field is copied, private and non-serialized ones included. Only
			// references to engine objects, whether alone, in arrays or in List<T>, are remapped
			// to the clones; any other reference is shared with the source. Unity instead copies
			// only serialized fields and gives the clone its own copies of serializable class
			// instances, arrays and lists.
			for (var t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v is Object o && map.TryGetValue(o, out var r)) return r;
			var type = v?.GetType();
			if (v is Array a && typeof(Object).IsAssignableFrom(type.GetElementType()))
			{
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
				&& typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
			{
				var n = (IList)Activator.CreateInstance(type);
				foreach (var x in l) n.Add(Remap(x, map));
				return n;
			}
			return v;
		}

		// --- scenes ---

		internal static void RequestLevel(string name)
		{
			if (inFrame || inBuild > 0) pendingLevel = name;
			else LoadLevelNow(name);
		}

		internal static AsyncOperation RequestAdditive(string name)
		{
			var op = new AsyncOperation();
			asyncLoads.Add((op, name));
			return op;
		}

		// Destroys the roots not kept by DontDestroyOnLoad or DontSave, then builds the scene.
		static void LoadLevelNow(string name)
		{
			pendingLevel = null;
			foreach (var g in objects.Where(g => g.transform.parent == null && !g.keepOnLoad && (g.hideFlags & HideFlags.DontSave) == 0).ToList())
				DestroyNow(g);
			BuildScene(name);
		}

		static void BuildScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError($"Level '{name}' couldn't be loaded because it is not registered."); return; }
			Build(build);
		}
	}
}

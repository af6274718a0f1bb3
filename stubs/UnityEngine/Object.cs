// Stand-in for the game engine's object model: Object (with the engine's null rule for destroyed objects),
// GameObject, Component, Behaviour, MonoBehaviour (lifecycle by reflection, coroutines) and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// These values differ from Unity, where DontSave is 52 and HideAndDontSave is 61, and where
	/// further flags such as HideInHierarchy exist.
	/// </summary>
	[Flags]
	public enum HideFlags { None = 0, DontSave = 4, HideAndDontSave = 13 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool destroyed, keepOnLoad;
		public virtual string name { get; set; }
		public HideFlags hideFlags { get; set; }

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && !this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => $"{name} ({GetType().FullName})";

		public static void Destroy(Object o)
		{
			if (!o) return;
			if (!Player.destroyQueue.Contains(o)) Player.destroyQueue.Add(o);
		}
		public static void DestroyImmediate(Object o) => Player.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o is Component c ? c.gameObject : o as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
			else if (o != null) o.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type t) => Player.objects.Where(g => g.activeInHierarchy)
			.SelectMany<GameObject, Object>(g => t == typeof(GameObject) ? new Object[] { g } : g.components.Where(t.IsInstanceOfType))
			.ToArray();

		public static Object Instantiate(Object original) => Player.Clone(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Player.Clone(original, tr => { tr.position = position; tr.rotation = rotation; });
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, whose setter throws for a
		/// tag that is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Player.objects.Add(this);
			AddComponentRaw(typeof(Transform));
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		internal Component AddComponentRaw(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) Player.behaviours.Add(mb);
			return c;
		}

		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = AddComponentRaw(t);
			if (c is Behaviour b) Player.Activate(b);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		internal Component[] GetComponents(Type t) => components.Where(t.IsInstanceOfType).ToArray();
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

		internal IEnumerable<GameObject> Subtree()
		{
			yield return this;
			foreach (var ch in transform.children.ToList())
				foreach (var g in ch.gameObject.Subtree()) yield return g;
		}
		internal Component[] GetComponentsInChildren(Type t, bool includeInactive = false) =>
			Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(t)).ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T GetComponentInChildren<T>() => (T)(object)GetComponentsInChildren(typeof(T)).FirstOrDefault();

		public void SetActive(bool value)
		{
			if (active == value) return;
			Player.ChangeHierarchy(this, () => active = value);
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool found = false;
			foreach (var b in components.OfType<MonoBehaviour>().ToList())
			{
				if (!b) continue;
				int n = value != null ? 1 : 0;
				var m = Player.FindMethod(b.GetType(), methodName, n) ?? Player.FindMethod(b.GetType(), methodName, 1 - n);
				if (m == null) continue;
				found = true;
				Player.Invoke(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError($"SendMessage {methodName} has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public override string name { get => go.name; set => go.name = value; }
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true, awoken, onEnabled, started;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (value) Player.Activate(this); else Player.Deactivate(this, false);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object waitingFor;
		internal int yieldFrame;
		internal float resumeTime;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}

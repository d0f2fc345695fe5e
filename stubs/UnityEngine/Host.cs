// Stand-in for the Unity 4 engine: the host's side, which is not Unity's API. It runs a frame, takes
// the frame's input and shows what the frame drew, sounded and asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static int frameCount;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		// The frame's input: keys pressed, axes (held until changed), a click and typed text.
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector2? click;
		public static string typed;

		// What the frame showed: its GUI calls, the sounds played and a requested level.
		public static List<GUICall> gui = new List<GUICall>();
		public static List<string> sounds = new List<string>();
		public static string requestedLevel;

		public static GameObject[] Roots() { return objects.Where(g => g.transform.parent == null).ToArray(); }

		public static GameObject Find(string name) { return objects.FirstOrDefault(g => g.name == name); }

		// Takes an object out of the scene, as a prefab asset is: it gets no messages until instantiated.
		public static void Prefab(GameObject g)
		{
			foreach (Transform t in g.GetComponentsInChildren<Transform>()) {
				t.gameObject.inScene = false;
				objects.Remove(t.gameObject);
			}
		}

		public static void Clear()
		{
			objects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			keys.Clear();
			axes.Clear();
			gui.Clear();
			sounds.Clear();
			PlayerPrefs.ints.Clear();
			click = null;
			typed = null;
			requestedLevel = null;
			frameCount = 0;
			Time.time = 0;
			Physics.gravity = new Vector3(0, -9.81f, 0);
			Screen.showCursor = true;
		}

		static bool Alive(Component c)
		{
			Behaviour b = c as Behaviour;
			return !c.destroyed && c.gameObject.activeInHierarchy && c.gameObject.inScene && (b == null || b.enabled);
		}

		static Component[] Live()
		{
			return objects.ToArray().SelectMany(g => g.components.ToArray()).Where(Alive).ToArray();
		}

		// Start of new components, FixedUpdate, Update, coroutines, OnGUI, then destroys (OnDestroy).
		public static void Frame()
		{
			frameCount++;
			Time.time += Time.deltaTime;
			gui.Clear();
			foreach (Rigidbody body in Live().OfType<Rigidbody>())
				body.force = Vector3.zero;
			StartNew();
			Send("FixedUpdate");
			Send("Update");
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!Alive(c.owner)) {
					coroutines.Remove(c);
				} else if (c.frame < frameCount && Time.time >= c.resumeAt - 1e-4f) {
					bool more;
					try {
						more = c.Step();
					} catch (Exception e) {
						Report(e);
						more = false;
					}
					if (!more)
						coroutines.Remove(c);
				}
			}
			Send("OnGUI");
			foreach (Object o in toDestroy.ToArray())
				Remove(o);
			toDestroy.Clear();
			keys.Clear();
			click = null;
			typed = null;
		}

		static void StartNew()
		{
			Component[] fresh;
			while ((fresh = Live().Where(c => !c.started).ToArray()).Length > 0) {
				foreach (Component c in fresh) {
					if (!Alive(c))
						continue;
					c.started = true;
					IEnumerator routine = Call(c, "Start") as IEnumerator;
					if (routine != null)
						((MonoBehaviour)c).StartCoroutine(routine);
				}
			}
		}

		static void Send(string message)
		{
			foreach (Component c in Live())
				if (c.started && Alive(c))
					Call(c, message);
		}

		static void Remove(Object o)
		{
			GameObject g = o as GameObject;
			if (g == null) {
				Component c = (Component)o;
				Call(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			if (g.transform.parent != null)
				g.transform.parent.children.Remove(g.transform);
			foreach (Transform child in g.transform.children.ToArray())
				Remove(child.gameObject);
			foreach (Component c in g.components) {
				Call(c, "OnDestroy");
				c.destroyed = true;
			}
			g.destroyed = true;
			g.inScene = false;
			objects.Remove(g);
		}

		// Calls a message on a component if it has the method. An exception is printed and the
		// frame goes on, as in Unity.
		internal static object Call(Component c, string name, params object[] args)
		{
			string key = c.GetType().FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods[key] = m;
			}
			if (m == null)
				return null;
			try {
				return m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
				return null;
			}
		}

		static void Report(Exception e) { Console.WriteLine("[" + frameCount + "] " + e); }
	}
}

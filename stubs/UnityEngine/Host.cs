// Stand-in of the Unity engine's player loop, plus the small host surface that plays the engine's part:
// step frames, run until a condition, register scene builders, wire a component's fields, set the data folders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 0.02f;
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Object> destroyQueue = new List<Object> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		internal static int buildingAsset, deferring;
		internal static string buildingScene;
		static List<Behaviour> deferred = new List<Behaviour> ();
		static List<Action> queue = new List<Action> ();
		static List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>> ();
		static List<Action> pendingLoads = new List<Action> ();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();

		public static int frameCount { get; private set; }
		/// <summary>Names of the scenes loaded, the last one first loaded with Single mode being the active one.</summary>
		public static List<string> LoadedScenes = new List<string> ();
		public static string ActiveScene { get; private set; }
		public static List<string> OpenedURLs = new List<string> ();
		public static List<string> Errors = new List<string> ();
		public static bool QuitRequested;
		public static string ResourcesPath, StreamingAssetsPath, DataPath;

		/// <summary>Clears every object and sets the data folders: persistent data in dataFolder, cache under it.</summary>
		public static void Reset (string dataFolder)
		{
			foreach (GameObject go in objects.ToArray ()) go.destroyed = true;
			objects.Clear (); destroyQueue.Clear (); coroutines.Clear (); deferred.Clear (); queue.Clear (); timers.Clear (); pendingLoads.Clear ();
			LoadedScenes.Clear (); OpenedURLs.Clear (); Errors.Clear ();
			ActiveScene = null; buildingScene = null; buildingAsset = deferring = 0; frameCount = 0; QuitRequested = false;
			Time.time = 0; Random.state = new System.Random (1);
			Application.persistentDataPath = dataFolder;
			Application.temporaryCachePath = Path.Combine (dataFolder, "Cache");
			Directory.CreateDirectory (Application.temporaryCachePath);
			Application.streamingAssetsPath = StreamingAssetsPath;
			Application.dataPath = DataPath ?? dataFolder;
			PlayerPrefs.Load ();
		}

		public static void RegisterScene (string name, Action builder) { scenes [name] = builder; }
		public static bool HasScene (string name) { return scenes.ContainsKey (name); }

		/// <summary>Makes objects that stay out of the scene, as prefabs are: no lifecycle, not found by name.</summary>
		public static T Asset<T> (Func<T> make)
		{
			buildingAsset++;
			try { return make (); } finally { buildingAsset--; }
		}

		/// <summary>Runs actions on the next frame, as plug-ins' messages arrive.</summary>
		public static void Enqueue (Action action) { lock (queue) queue.Add (action); }
		internal static void Later (float seconds, Action action) { timers.Add (new KeyValuePair<float, Action> (Time.time + seconds, action)); }

		public static void Step ()
		{
			Action[] loads = pendingLoads.ToArray ();
			pendingLoads.Clear ();
			foreach (Action load in loads) load ();
			frameCount++;
			// Every frame lasts exactly FrameTime of game time, unlike Unity, where deltaTime
			// follows the real frame length.
			Time.deltaTime = FrameTime;
			Time.time += FrameTime;
			Action[] now;
			lock (queue) { now = queue.ToArray (); queue.Clear (); }
			foreach (Action a in now) Guard (a);
			foreach (var t in timers.Where (t => t.Key <= Time.time).ToList ()) { timers.Remove (t); Guard (t.Value); }
			StartPending ();
			// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times,
			// depending on the time elapsed.
			Each ("FixedUpdate");
			Each ("Update");
			StartPending ();
			foreach (Coroutine c in coroutines.ToArray ()) if (c.lastFrame < frameCount) c.Step ();
			coroutines.RemoveAll (c => c.done);
			Each ("LateUpdate");
			foreach (Object o in destroyQueue.ToArray ()) DestroyNow (o);
			destroyQueue.Clear ();
		}

		/// <summary>Steps frames until the condition holds or the game time limit passes; tells whether it held.</summary>
		public static bool RunUntil (Func<bool> condition, float seconds)
		{
			float end = Time.time + seconds;
			while (!condition ()) {
				if (Time.time >= end) return false;
				Step ();
			}
			return true;
		}
		public static void RunFor (float seconds) { RunUntil (() => false, seconds); }

		static IEnumerable<Behaviour> Live ()
		{
			return objects.ToArray ().Where (go => go.activeInHierarchy).SelectMany (go => go.components.ToArray ()).OfType<Behaviour> ();
		}
		static void StartPending ()
		{
			for (;;) {
				var list = Live ().Where (b => b.awoken && !b.started && b.enabled && !b.destroyed).ToList ();
				if (list.Count == 0) return;
				foreach (Behaviour b in list) {
					b.started = true;
					Call (b, "Start");
				}
			}
		}
		static void Each (string method)
		{
			foreach (Behaviour b in Live ().Where (b => b.started && b.enabled).ToList ())
				if (b && b.gameObject.activeInHierarchy) Call (b, method);
		}

		internal static MethodInfo FindMethod (Type type, string name, int args = 0)
		{
			string key = type.FullName + "." + name + "/" + args;
			if (!methods.TryGetValue (key, out MethodInfo m)) {
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault (x => x.Name == name && x.GetParameters ().Length == args);
				methods [key] = m;
			}
			return m;
		}
		/// <summary>Calls a Unity message by name, private too; a returned IEnumerator runs as a coroutine.</summary>
		internal static void Call (Component c, string method, params object[] args)
		{
			MethodInfo m = FindMethod (c.GetType (), method, args.Length);
			if (m == null) return;
			object result = null;
			Guard (() => result = m.Invoke (m.IsStatic ? null : c, args));
			if (result is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine (e);
		}
		internal static void Send (GameObject go, string method, object value)
		{
			foreach (Component c in go.components.ToArray ()) {
				MethodInfo m = FindMethod (c.GetType (), method, 1) ?? FindMethod (c.GetType (), method, 0);
				if (m != null) Call (c, method, m.GetParameters ().Length == 1 ? new[] { value } : new object[0]);
			}
		}
		internal static void Guard (Action a)
		{
			try { a (); }
			catch (Exception e) {
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Errors.Add (e.ToString ());
				Console.Error.WriteLine ("Exception: " + e);
			}
		}
		internal static void LogError (string message) { Errors.Add (message); Console.Error.WriteLine (message); }

		internal static void Awaken (Component c)
		{
			var b = c as Behaviour;
			if (b == null || b.awoken) return;
			if (deferring > 0) { if (!deferred.Contains (b)) deferred.Add (b); return; }
			b.awoken = true;
			Call (b, "Awake");
			if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call (b, "OnEnable");
		}
		static IEnumerable<GameObject> Tree (GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.children.ToArray ())
				foreach (GameObject g in Tree (t.gameObject)) yield return g;
		}
		internal static void Activate (GameObject go)
		{
			foreach (GameObject g in Tree (go).Where (g => g.activeInHierarchy).ToList ())
				foreach (Behaviour b in g.components.OfType<Behaviour> ().ToList ()) {
					if (!b.awoken) Awaken (b);
					else if (b.enabled) Call (b, "OnEnable");
				}
		}
		internal static void Deactivate (GameObject go)
		{
			foreach (GameObject g in Tree (go).ToList ())
				foreach (Behaviour b in g.components.OfType<Behaviour> ().ToList ()) {
					if (b.awoken && b.enabled) Call (b, "OnDisable");
					if (b is MonoBehaviour mb) mb.StopAllCoroutines ();
				}
		}
		internal static void DestroyNow (Object o)
		{
			if (!o) return;
			if (o is GameObject go) {
				if (go.activeInHierarchy) Deactivate (go);
				foreach (GameObject g in Tree (go).ToList ()) {
					foreach (Behaviour b in g.components.OfType<Behaviour> ().ToList ())
						if (b.awoken) Call (b, "OnDestroy");
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
					objects.Remove (g);
				}
				if (go.transform._parent != null) go.transform._parent.children.Remove (go.transform);
			} else if (o is Component c && !(c is Transform)) {
				if (c is Behaviour b && b.awoken) {
					if (b.enabled && c.gameObject.activeInHierarchy) Call (b, "OnDisable");
					if (b is MonoBehaviour mb) mb.StopAllCoroutines ();
					Call (b, "OnDestroy");
				}
				c.gameObject.components.Remove (c);
				c.destroyed = true;
			} else if (!(o is Component)) o.destroyed = true;
		}

		// ---- scenes
		internal static AsyncOperation LoadScene (string name, LoadSceneMode mode)
		{
			var op = new AsyncOperation ();
			if (!scenes.TryGetValue (name, out Action builder)) {
				LogError ("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return op;
			}
			pendingLoads.Add (() => {
				if (mode == LoadSceneMode.Single) {
					foreach (GameObject go in objects.Where (g => g.transform._parent == null && !g.keep).ToList ()) DestroyNow (go);
					LoadedScenes.Clear ();
					ActiveScene = name;
				}
				Build (name, builder);
				op.isDone = true;
			});
			return op;
		}
		/// <summary>Builds a scene now, as Unity loads its objects: every Awake runs after the builder has set the fields.</summary>
		public static void Build (string name, Action builder)
		{
			string before = buildingScene;
			buildingScene = name;
			deferring++;
			try { Guard (builder); } finally { deferring--; buildingScene = before; }
			LoadedScenes.Add (name);
			if (ActiveScene == null) ActiveScene = name;
			if (deferring == 0) {
				var list = deferred.ToList ();
				deferred.Clear ();
				foreach (Behaviour b in list) if (b && b.gameObject.activeInHierarchy) Awaken (b);
			}
		}
		internal static bool UnloadScene (string name)
		{
			if (!LoadedScenes.Remove (name)) return false;
			foreach (GameObject go in objects.Where (g => g.transform._parent == null && g.scene == name).ToList ()) DestroyNow (go);
			return true;
		}

		// ---- Instantiate
		internal static Object Clone (Object original)
		{
			if (original is GameObject go) return CloneTree (go);
			if (original is Component c) {
				var clone = CloneTree (c.gameObject, c);
				return clone.Value;
			}
			return original.ShallowCopy ();
		}
		static GameObject CloneTree (GameObject go) { return CloneTree (go, null).Key; }
		static KeyValuePair<GameObject, Component> CloneTree (GameObject go, Component wanted)
		{
			var map = new Dictionary<object, object> ();
			deferring++;
			GameObject clone;
			try {
				clone = Copy (go, map);
				clone.name = go.name + "(Clone)";
				foreach (var pair in map.ToList ())
					if (pair.Value is Component c && !(c is Transform)) Remap (c, map);
			} finally { deferring--; }
			if (deferring == 0) {
				var list = deferred.ToList ();
				deferred.Clear ();
				foreach (Behaviour b in list) if (b && b.gameObject.activeInHierarchy) Awaken (b);
			}
			return new KeyValuePair<GameObject, Component> (clone, wanted == null ? null : (Component)map [wanted]);
		}
		static GameObject Copy (GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject (src.name, src.transform is RectTransform);
			go.active = src.active;
			map [src] = go;
			map [src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localEulerAngles = src.transform.localEulerAngles;
			if (src.transform is RectTransform sr) {
				var dr = (RectTransform)go.transform;
				dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
			}
			foreach (Component c in src.components.Skip (1)) {
				var copy = (Component)c.ShallowCopy ();
				copy._gameObject = go;
				if (copy is Behaviour b) { b.awoken = b.started = false; }
				if (copy is MonoBehaviour mb) mb.coroutines = new List<Coroutine> ();
				go.components.Add (copy);
				map [c] = copy;
			}
			foreach (Transform t in src.transform.children) {
				GameObject child = Copy (t.gameObject, map);
				objects.Remove (child); objects.Add (child);
				child.transform._parent = go.transform;
				go.transform.children.Add (child.transform);
			}
			foreach (Component c in go.components.Skip (1)) Awaken (c);
			return go;
		}
		static void Remap (object target, Dictionary<object, object> map)
		{
			for (Type t = target.GetType (); t != null && t != typeof (Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.Name == "coroutines") continue;
					object v = f.GetValue (target);
					if (v == null) continue;
					if (map.TryGetValue (v, out object mapped)) f.SetValue (target, mapped);
					else if (v is Array a && !(v is byte[])) {
						var copy = Array.CreateInstance (a.GetType ().GetElementType (), a.Length);
						for (int i = 0; i < a.Length; i++) copy.SetValue (Map (a.GetValue (i), map), i);
						f.SetValue (target, copy);
					} else if (v is IList l && v.GetType ().IsGenericType) {
						var copy = (IList)Activator.CreateInstance (v.GetType ());
						foreach (object item in l) copy.Add (Map (item, map));
						f.SetValue (target, copy);
					} else if (v is Events.UnityEventBase e) f.SetValue (target, e.Copy ());
				}
		}
		static object Map (object v, Dictionary<object, object> map) { return v != null && map.TryGetValue (v, out object m) ? m : v; }

		// ---- the editor's wiring
		/// <summary>Fills the component's unset public fields of engine or script types with blank objects named after the field,
		/// made as children of its object; script components made so are wired the same way, down to the given depth.</summary>
		public static void Wire (Component c, int depth = 2)
		{
			foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public)) {
				if (f.DeclaringType.Assembly == typeof (Object).Assembly || f.GetValue (c) != null || f.IsInitOnly) continue;
				object value = Blank (f.FieldType, f.Name, c.transform, depth);
				if (value != null) f.SetValue (c, value);
			}
		}
		static object Blank (Type type, string name, Transform parent, int depth)
		{
			if (type == typeof (GameObject) || typeof (Component).IsAssignableFrom (type)) {
				if (type.IsAbstract && type != typeof (GameObject)) return null;
				var go = new GameObject (name, true);
				go.transform.SetParent (parent, false);
				if (type == typeof (GameObject)) return go;
				Component comp = go.AddComponent (type);
				if (comp is UI.Button button) {
					button.targetGraphic = go.AddComponent<UI.Image> ();
					new GameObject ("Text", true).AddComponent<UI.Text> ().transform.SetParent (go.transform, false);
				}
				if (depth > 0 && comp is MonoBehaviour && type.Assembly != typeof (Object).Assembly) Wire (comp, depth - 1);
				return comp;
			}
			if (typeof (Object).IsAssignableFrom (type) && !type.IsAbstract) {
				var o = (Object)Activator.CreateInstance (type, true);
				o.name = name;
				return o;
			}
			return null;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = Host.FrameTime;
		/// <summary>
		/// Fixed at FrameTime and read-only, unlike Unity, where it can be set.
		/// </summary>
		public static float fixedDeltaTime { get { return Host.FrameTime; } }
		/// <summary>
		/// This is game time, advancing 0.02 per Step, unlike Unity, where it is real time and
		/// keeps running while frames stall.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext () { return keepWaiting; }
		public void Reset () { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		object wait;
		float until;
		internal bool done;
		internal int lastFrame;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push (routine);
			Host.coroutines.Add (this);
		}
		internal bool Holds (IEnumerator routine) { return stack.Contains (routine); }
		internal void Stop () { done = true; owner.coroutines.Remove (this); }

		internal void Step ()
		{
			lastFrame = Host.frameCount;
			while (!done) {
				if (!owner || !owner.gameObject.activeInHierarchy) { Stop (); return; }
				if (wait is WaitForSeconds && Time.time < until) return;
				if (wait is CustomYieldInstruction cy && cy.keepWaiting) return;
				if (wait is AsyncOperation op && !op.isDone) return;
				if (wait is Coroutine co && !co.done) return;
				wait = null;
				IEnumerator top = stack.Peek ();
				bool more = false;
				Host.Guard (() => more = top.MoveNext ());
				if (!more) {
					stack.Pop ();
					if (stack.Count == 0) Stop ();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push (nested); continue; }
				if (current is WaitForSeconds w) until = Time.time + w.seconds;
				wait = current;
				return;
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public class SceneManager
	{
		public static void LoadScene (string name) { Host.LoadScene (name, LoadSceneMode.Single); }
		public static void LoadScene (string name, LoadSceneMode mode) { Host.LoadScene (name, mode); }
		public static AsyncOperation LoadSceneAsync (string name) { return Host.LoadScene (name, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync (string name, LoadSceneMode mode) { return Host.LoadScene (name, mode); }
		public static bool UnloadScene (string name) { return Host.UnloadScene (name); }
	}
}

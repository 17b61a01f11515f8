// Stand-in of the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform. Plain values and a hierarchy; the lifecycle is driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null) && !o.destroyed; }
		public static bool operator == (Object a, Object b)
		{
			bool an = ReferenceEquals (a, null) || a.destroyed, bn = ReferenceEquals (b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return o is Object other ? this == other : (o == null && !this); }
		public override int GetHashCode () { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this); }
		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		public static void Destroy (Object o) { if (o) Host.destroyQueue.Add (o); }
		public static void DestroyObject (Object o) { Destroy (o); }
		public static void DestroyImmediate (Object o) { Host.DestroyNow (o); }
		public static void DontDestroyOnLoad (Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate (Object original) { return Host.Clone (original); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Host.Clone (original); }

		/// <summary>
		/// Only components are searched, so asking for a GameObject gives null in this stub, unlike
		/// Unity, which returns one.
		/// </summary>
		public static T FindObjectOfType<T> () where T : Object
		{
			foreach (GameObject go in Host.objects.ToArray ())
				if (go.activeInHierarchy) foreach (Component c in go.components) if (c is T t && c) return t;
			return null;
		}

		internal Object ShallowCopy () { return (Object)MemberwiseClone (); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		internal bool active = true, keep, isAsset;
		internal string scene;
		public Transform transform { get; private set; }

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name) : this (name, false) { }
		internal GameObject (string name, bool rect)
		{
			this.name = name;
			isAsset = Host.buildingAsset > 0;
			scene = Host.buildingScene;
			transform = rect ? new RectTransform () : new Transform ();
			transform.gameObject = this;
			components.Add (transform);
			if (!isAsset) Host.objects.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy) && !isAsset; } }

		public void SetActive (bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Host.Activate (this);
			else if (was && !activeInHierarchy) Host.Deactivate (this);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }
		public Component AddComponent (Type type)
		{
			if ((type == typeof (RectTransform) || typeof (EventSystems.UIBehaviour).IsAssignableFrom (type)) && !(transform is RectTransform)) {
				var rt = new RectTransform { _gameObject = this, _parent = transform._parent, children = transform.children, localPosition = transform.localPosition, localScale = transform.localScale };
				if (rt._parent != null) rt._parent.children [rt._parent.children.IndexOf (transform)] = rt;
				foreach (Transform child in rt.children) child._parent = rt;
				components [0] = transform = rt;
			}
			if (type == typeof (RectTransform) || type == typeof (Transform)) return transform;
			Component c = (Component)Activator.CreateInstance (type, true);
			c.gameObject = this;
			components.Add (c);
			if (activeInHierarchy) Host.Awaken (c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }
		public Component GetComponent (Type type) { return components.FirstOrDefault (c => type.IsInstanceOfType (c) && c); }
		public T[] GetComponents<T> () { return components.OfType<T> ().ToArray (); }
		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> ().FirstOrDefault (); }
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			var list = new List<T> ();
			Collect (this, list, includeInactive);
			return list.ToArray ();
		}
		static void Collect<T> (GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.active) return;
			list.AddRange (go.components.Where (c => c).OfType<T> ());
			foreach (Transform t in go.transform.children.ToArray ()) Collect (t.gameObject, list, includeInactive);
		}
		public T GetComponentInParent<T> ()
		{
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T> ();
				if (c != null) return c;
			}
			return default (T);
		}

		/// <summary>
		/// The whole name is compared, so a path like "A/B" finds nothing here, unlike Unity, which
		/// walks it down the hierarchy.
		/// </summary>
		public static GameObject Find (string name)
		{
			foreach (GameObject go in Host.objects.ToArray ())
				if (go && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public void SendMessage (string method, object value) { Host.Send (this, method, value); }
		public void SendMessage (string method) { Host.Send (this, method, null); }
		public void BroadcastMessage (string method, object value)
		{
			foreach (Transform t in GetComponentsInChildren<Transform> ()) Host.Send (t.gameObject, method, value);
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		/// <summary>
		/// Kept on each component and null until set, unlike Unity, where the tag belongs to the
		/// GameObject and starts as "Untagged".
		/// </summary>
		public string tag { get; set; }

		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public Component GetComponent (Type type) { return gameObject.GetComponent (type); }
		public T[] GetComponents<T> () { return gameObject.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return gameObject.GetComponentsInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return gameObject.GetComponentsInChildren<T> (includeInactive); }
		public T GetComponentInParent<T> () { return gameObject.GetComponentInParent<T> (); }
		public void BroadcastMessage (string method, object value) { gameObject.BroadcastMessage (method, value); }
		public void SendMessage (string method, object value) { gameObject.SendMessage (method, value); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, started, enabledCalled;
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) Host.Call (this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> coroutines = new List<Coroutine> ();

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			var co = new Coroutine (this, routine);
			coroutines.Add (co);
			co.Step ();
			return co;
		}
		public Coroutine StartCoroutine (string method)
		{
			MethodInfo m = Host.FindMethod (GetType (), method);
			return StartCoroutine ((IEnumerator)m.Invoke (this, null));
		}
		public void StopCoroutine (IEnumerator routine) { foreach (Coroutine c in coroutines.ToArray ()) if (c.Holds (routine)) c.Stop (); }
		public void StopCoroutine (Coroutine routine) { if (routine != null) routine.Stop (); }
		public void StopAllCoroutines () { foreach (Coroutine c in coroutines.ToArray ()) c.Stop (); }
		public void Invoke (string method, float time) { Host.Later (time, () => { if (this) Host.Call (this, method); }); }
		public static void print (object message) { Debug.Log (message); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition = Vector3.zero, localScale = Vector3.one, localEulerAngles = Vector3.zero;

		public Transform parent { get { return _parent; } set { SetParent (value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int i) { return children [i]; }
		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }

		public void SetParent (Transform p) { SetParent (p, true); }
		public void SetParent (Transform p, bool worldPositionStays)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 world = position;
			if (_parent != null) _parent.children.Remove (this);
			_parent = p;
			if (p != null) p.children.Add (this);
			if (worldPositionStays) position = world;
			bool now = gameObject.activeInHierarchy;
			if (!was && now) Host.Activate (gameObject);
			else if (was && !now) Host.Deactivate (gameObject);
		}
		public void SetAsFirstSibling () { SetSiblingIndex (0); }
		public void SetAsLastSibling () { if (_parent != null) SetSiblingIndex (_parent.children.Count - 1); }
		public void SetSiblingIndex (int i)
		{
			if (_parent == null) return;
			_parent.children.Remove (this);
			_parent.children.Insert (Math.Max (0, Math.Min (i, _parent.children.Count)), this);
		}

		public Transform Find (string n)
		{
			Transform t = this;
			foreach (string part in n.Split ('/')) {
				t = t.children.FirstOrDefault (c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild (string n) { return Find (n); }

		Vector3 Scale (Vector3 v) { return new Vector3 (v.x * localScale.x, v.y * localScale.y, v.z * localScale.z); }
		/// <summary>
		/// Rotation is never applied, unlike Unity, where localEulerAngles turn the point too.
		/// </summary>
		public Vector3 TransformPoint (Vector3 p) { Vector3 w = localToParent (p); return _parent == null ? w : _parent.TransformPoint (w); }
		public Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 l = _parent == null ? p : _parent.InverseTransformPoint (p);
			l = l - localPosition;
			return new Vector3 (Div (l.x, localScale.x), Div (l.y, localScale.y), Div (l.z, localScale.z));
		}
		static float Div (float a, float b) { return b == 0 ? 0 : a / b; }
		Vector3 localToParent (Vector3 p) { return Scale (p) + localPosition; }
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint (localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint (value); }
		}
		public Vector3 eulerAngles {
			get { return _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
			set { localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; }
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2 (0.5f, 0.5f), anchorMax = new Vector2 (0.5f, 0.5f), pivot = new Vector2 (0.5f, 0.5f), sizeDelta = new Vector2 (100, 100);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3 (value.x, value.y, localPosition.z); } }
		/// <summary>
		/// Built from sizeDelta alone, unlike Unity, where stretched anchors add the parent's size.
		/// </summary>
		public Rect rect { get { return new Rect (-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}
}

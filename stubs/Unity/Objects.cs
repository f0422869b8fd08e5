// Stand-in for Unity (not the real engine): Object, GameObject, Transform and components as a plain object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// A plain in-memory tree of game objects, transforms and components with Unity's null
	/// semantics for destroyed objects, cloning with reference remapping and a host-stepped
	/// coroutine runner, sending no engine message but OnDestroy.
	/// </summary>
	public class Object
	{
		string m_Name = "";
		internal bool destroyed;
		public virtual string name { get => m_Name; set => m_Name = value ?? ""; }

		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal virtual void OnDestroyed() { destroyed = true; }
		/// <summary>
		/// Destruction happens at once, where Unity defers Destroy to the end of the frame, so
		/// DestroyImmediate is no different from Destroy here.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'. Destroy the game object instead.");
			else if (!IsNull(o)) o.OnDestroyed();
		}
		public static void DestroyImmediate(Object o) { Destroy(o); }
		/// <summary>
		/// The root of any object is moved, where Unity applies DontDestroyOnLoad only to root
		/// objects and components on them and gives a warning for a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component c ? c.gameObject : o as GameObject;
			if (go != null) go.transform.root.gameObject.sceneHandle = Scene.DontDestroyOnLoad;
		}

		// The first live component of that type on an active object of the loaded scenes.
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject g in GameObject.all)
				if (g.transform.root.gameObject.sceneHandle != Scene.Assets && g.activeInHierarchy && g.GetComponent<T>() is T t) return t;
			return null;
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Clone(original);
			Transform t = copy is GameObject g ? g.transform : copy is Component c ? c.transform : null;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		static Object Clone(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
			if (source == null)
			{
				// MemberwiseClone is shallow, so reference fields such as lists stay shared with
				// the original, where Unity copies serialized data into the new object.
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = source.CloneTree(null, map);
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values) if (o is Component c && !(c is Transform)) Remap(c, map);
			return map[original];
		}
		// Like Unity, references inside the copied tree point at the copies.
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object u && map.TryGetValue(u, out Object n)) f.SetValue(c, n);
					else if (v is Object[] a && Array.Exists(a, e => e != null && map.ContainsKey(e)))
					{
						Array b = (Array)a.Clone();
						for (int i = 0; i < a.Length; i++) if (a[i] != null && map.TryGetValue(a[i], out Object m)) b.SetValue(m, i);
						f.SetValue(c, b);
					}
				}
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;
		public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		/// <summary>
		/// Also shallow, so the copy shares lists and other reference fields with the source,
		/// unlike Unity's serialized copy.
		/// </summary>
		internal virtual Component CloneComponent() => (Component)MemberwiseClone();
		internal override void OnDestroyed()
		{
			base.OnDestroyed();
			m_GameObject?.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub: changing it sends no OnEnable or OnDisable, unlike Unity's
		/// enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal int sceneHandle;
		bool m_Active = true;
		public readonly Transform transform;
		public int layer;

		public GameObject(string name) : this(name, SceneManager.GetActiveScene().handle) { }
		internal GameObject(string name, int scene)
		{
			this.name = name;
			sceneHandle = scene;
			transform = new Transform();
			Attach(transform);
			all.Add(this);
		}
		void Attach(Component c) { c.m_GameObject = this; components.Add(c); }

		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag changes here; Unity also sends OnEnable or OnDisable to the behaviours
		/// this turns on or off.
		/// </summary>
		public void SetActive(bool value) { m_Active = value; }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		/// <summary>
		/// Unity calls Awake and OnEnable on a new behaviour at once; this stub calls neither.
		/// </summary>
		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			return c;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T t) list.Add(t);
			foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
		}

		internal override void OnDestroyed()
		{
			base.OnDestroyed();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.OnDestroyed();
			foreach (Component c in components.ToArray()) if (c is MonoBehaviour) c.OnDestroyed(); else c.destroyed = true;
			transform.SetParent(null, false);
			all.Remove(this);
		}

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(name, SceneManager.GetActiveScene().handle) { m_Active = m_Active, layer = layer };
			map[this] = g;
			map[transform] = g.transform;
			g.transform.SetParent(parent, false);
			g.transform.localPosition = transform.localPosition;
			g.transform.localRotation = transform.localRotation;
			g.transform.localScale = transform.localScale;
			foreach (Component c in components)
			{
				if (c is Transform) continue;
				Component copy = c.CloneComponent();
				g.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in transform.children) child.gameObject.CloneTree(g.transform, map);
			return g;
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform m_Parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform() { }
		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public Transform root => (object)m_Parent == null ? this : m_Parent.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p != null && p.IsChildOf(this)) throw new InvalidOperationException("Cannot parent a transform to itself or its child.");
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			m_Parent?.children.Remove(this);
			m_Parent = p;
			p?.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		bool IsChildOf(Transform t) => ReferenceEquals(this, t) || (object)m_Parent != null && m_Parent.IsChildOf(t);
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 position
		{
			get => (object)m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
			set => localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => (object)m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
			set => localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}
		public Vector3 lossyScale => (object)m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return (object)m_Parent == null ? p : m_Parent.TransformPoint(p);
		}
		public Vector3 TransformVector(Vector3 v)
		{
			v = localRotation * Vector3.Scale(localScale, v);
			return (object)m_Parent == null ? v : m_Parent.TransformVector(v);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
	}

	public class MonoBehaviour : Behaviour
	{
		sealed class Routine
		{
			internal MonoBehaviour owner;
			internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal Coroutine handle;
			internal Coroutine waitFor;
		}
		static readonly List<Routine> routines = new List<Routine>();

		// Like Unity, the engine sends OnDestroy to a behaviour that is destroyed (alone or with its object).
		internal override void OnDestroyed()
		{
			if (destroyed) return;
			base.OnDestroyed();
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) { m.Invoke(this, null); break; }
			}
		}

		/// <summary>
		/// The coroutine starts even on an inactive object, where Unity logs an error and starts
		/// nothing.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Routine r = new Routine { owner = this, handle = new Coroutine() };
			r.stack.Push(routine);
			if (Advance(r)) routines.Add(r);
			return r.handle;
		}
		// Host API: the exceptions thrown by coroutines, which Unity logs and which end their coroutine.
		public static int CoroutineErrors { get; set; }

		// Host API: renders the frame's cameras (Camera.RenderTargets), then resumes every kept coroutine once (call once per frame, after Update). A coroutine that
		// yielded null, WaitForEndOfFrame, WaitForFixedUpdate or a finished Coroutine goes on to its next yield;
		// a yielded IEnumerator runs nested. Coroutines of destroyed or inactive objects stop, as in Unity.
		public static void StepCoroutines()
		{
			Camera.RenderTargets();
			foreach (Routine r in routines.ToArray())
				if (r.owner.destroyed || r.owner.gameObject != null && !r.owner.gameObject.activeInHierarchy || !Advance(r)) Finish(r);
		}

		static void Finish(Routine r) { routines.Remove(r); r.handle.done = true; }
		// Runs the routine to its next real wait; false once it has ended.
		static bool Advance(Routine r)
		{
			if (r.waitFor != null && !r.waitFor.done) return true;
			r.waitFor = null;
			while (r.stack.Count > 0)
			{
				IEnumerator e = r.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { CoroutineErrors++; Debug.LogError(x); r.stack.Clear(); break; }
				if (!more) { r.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
				if (y is Coroutine c && !c.done) r.waitFor = c;
				return true;
			}
			r.handle.done = true;
			return false;
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { internal bool done; }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public struct LayerMask
	{
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		// Unity's built-in layers; a project layer gets the next free index when first named.
		public static int NameToLayer(string name)
		{
			int i = layers.IndexOf(name);
			// Unity returns -1 for any name not defined in the project; here a new name is added
			// instead, and -1 comes only for an empty name or once 32 layers exist.
			if (i < 0 && layers.Count < 32 && !string.IsNullOrEmpty(name)) { layers.Add(name); i = layers.Count - 1; }
			return i;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenuAttribute : Attribute { public readonly string menuItem; public ContextMenuAttribute(string itemName) { menuItem = itemName; } }
}

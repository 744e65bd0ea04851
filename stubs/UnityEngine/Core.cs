// Stand-in for the game engine (written from the game's callers): objects, game objects,
// components, behaviours and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }

		// A destroyed object compares equal to null.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool na = IsNull(a), nb = IsNull(b);
			return na || nb ? na && nb : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives the short type name, whereas Unity's ToString gives the full one, such as
		/// UnityEngine.GameObject.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Host.Instantiate(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Host.Instantiate(original, position, rotation);
		}
		public static void Destroy(Object obj) { Host.ScheduleDestroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Host.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component c) go = c.go;
			// The flag is set even on a child object here, whereas Unity applies DontDestroyOnLoad
			// only to root objects and warns otherwise.
			if (!ReferenceEquals(go, null)) go.dontDestroy = true;
		}
		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}
		// Active scene objects (or their components) of type T, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Unity promises no order for the objects this returns, so the creation order here
			// holds only in this stub.
			List<T> r = new List<T>();
			foreach (GameObject go in Host.objects)
			{
				if (!go.activeInHierarchy) continue;
				if (go is T g) r.Add(g);
				foreach (Component c in go.comps) if (c is T t) r.Add(t);
			}
			return r.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal readonly Transform tr;
		internal bool active = true, dontDestroy, prefab;

		/// <summary>
		/// Any string is accepted here, unlike Unity, whose tag setter throws for a tag that is not
		/// defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			Host.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		// Prefabs (Host.Prefab) are never active in the hierarchy.
		public bool activeInHierarchy
		{
			get { return !destroyed && active && (ReferenceEquals(tr.par, null) ? !prefab : tr.par.go.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Host.Refresh(this);
		}
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)Host.AddComponent(this, typeof(T), true); }
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in comps) if (c is T t) return t;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			List<T> r = new List<T>();
			foreach (Component c in comps) if (c is T t) r.Add(t);
			return r.ToArray();
		}
		// Self first, then the children depth first; active objects only.
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy) return null;
			T c = GetComponent<T>();
			if (c != null) return c;
			foreach (Transform k in tr.kids)
			{
				c = k.go.GetComponentInChildren<T>();
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> r = new List<T>();
			foreach (GameObject g in Host.Subtree(this))
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.comps) if (c is T t) r.Add(t);
			return r.ToArray();
		}

		public void SendMessage(string methodName) { Host.Send(this, methodName, false, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { Host.Send(this, methodName, true, value, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { Host.Send(this, methodName, false, null, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Host.Send(this, methodName, true, value, options, false); }
		public void BroadcastMessage(string methodName) { Host.Send(this, methodName, false, null, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, object value) { Host.Send(this, methodName, true, value, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Host.Send(this, methodName, false, null, options, true); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { Host.Send(this, methodName, true, value, options, true); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }

		// Active objects only, in creation order.
		public static GameObject Find(string name)
		{
			// A name containing '/' is compared whole in this stub, unlike Unity, which walks such
			// a name as a path through the hierarchy.
			foreach (GameObject g in Host.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject g in Host.objects) if (g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject g in Host.objects) if (g.tag == tag && g.activeInHierarchy) r.Add(g);
			return r.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		internal override string GetName() { return go.name; }
		internal override void SetName(string value) { go.name = value; }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { go.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }

		public Renderer renderer { get { return go.renderer; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Collider2D collider2D { get { return go.collider2D; } }
		public Animation animation { get { return go.animation; } }
		public ConstantForce constantForce { get { return go.constantForce; } }

		// Called once when a non-script component first wakes (an AudioSource's playOnAwake).
		internal virtual void OnWake() { }
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get { return on; }
			set { if (on == value) return; on = value; Host.EnabledChanged(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// enabledCalled: OnEnable has run and OnDisable not since (awake, enabled and active).
		internal bool enabledCalled, started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int lastFrame;
		internal bool done;
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = Quaternion.Norm(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 position
		{
			get { return par == null ? lp : par.TransformPoint(lp); }
			set { lp = par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return par == null ? lr : par.rotation * lr; }
			set
			{
				Quaternion q = Quaternion.Norm(value);
				lr = par == null ? q : Quaternion.Norm(Quaternion.Inverse(par.rotation) * q);
			}
		}
		// World scale as the product of the local scales (rotation ignored).
		public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return par == null ? v : par.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (par != null) p = par.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
		// Rotates about the object's own axes.
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = lr * Quaternion.Euler(xAngle, yAngle, zAngle); }

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return par; }
			set
			{
				Transform p = ReferenceEquals(value, null) || value.destroyed ? null : value;
				if (ReferenceEquals(p, par)) return;
				for (Transform t = p; t != null; t = t.par)
					if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant"); return; }
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				if (par != null) par.kids.Remove(this);
				par = p;
				if (p != null) p.kids.Add(this);
				position = wp;
				rotation = wr;
				if (p == null) ls = ws;
				else { Vector3 s = p.lossyScale; ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z)); }
				Host.Refresh(go);
			}
		}
		public Transform root { get { Transform t = this; while (t.par != null) t = t.par; return t; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }
		// Direct child by name (inactive ones too); "a/b" walks down.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform k in t.kids) if (k.go.name == part) { next = k; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
	}
}

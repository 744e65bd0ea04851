// Stand-in for the game engine (written from the game's callers): the object registry, the life
// cycle (Awake, OnEnable, OnDisable, OnDestroy), message dispatch by reflection, Instantiate's deep
// copy, destruction and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// [Serializable]/[NonSerialized] decide what Instantiate copies, as in the engine.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	public static partial class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();     // creation order
		internal static readonly List<Component> components = new List<Component>();    // creation order
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		internal static int building, frame;

		internal static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> r = new List<GameObject>();
			AddSubtree(go, r);
			return r;
		}
		static void AddSubtree(GameObject go, List<GameObject> r)
		{
			r.Add(go);
			foreach (Transform k in go.tr.kids) AddSubtree(k.go, r);
		}
		static bool IsPrefab(GameObject go) { return go.tr.root.go.prefab; }

		internal static Component AddComponent(GameObject go, Type type, bool wake)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.comps.Add(c);
			components.Add(c);
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (wake) Wake(new List<GameObject> { go });
			return c;
		}

		// ---- life cycle ----

		// Awake for every not yet awake component of the active objects, then OnEnable. Nothing wakes
		// while a scene is being built.
		internal static void Wake(List<GameObject> list)
		{
			if (building > 0) return;
			foreach (GameObject g in list)
				foreach (Component c in g.comps.ToArray())
				{
					if (c.awoken || c.destroyed || !g.activeInHierarchy) continue;
					c.awoken = true;
					if (c is MonoBehaviour mb) Call(mb, "Awake", false, null);
					else c.OnWake();
				}
			foreach (GameObject g in list)
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && mb.on && !mb.enabledCalled && !mb.destroyed && g.activeInHierarchy)
					{
						mb.enabledCalled = true;
						Call(mb, "OnEnable", false, null);
					}
		}

		// After a change of active state or parent: OnDisable where an object stopped being active,
		// Awake/OnEnable where it became active.
		internal static void Refresh(GameObject go)
		{
			List<GameObject> sub = Subtree(go);
			foreach (GameObject g in sub)
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour mb && mb.enabledCalled && !g.activeInHierarchy)
					{
						mb.enabledCalled = false;
						Call(mb, "OnDisable", false, null);
					}
			Wake(sub);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
			if (mb.on && !mb.enabledCalled) { mb.enabledCalled = true; Call(mb, "OnEnable", false, null); }
			else if (!mb.on && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable", false, null); }
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + delay));
		}

		// End of frame: destroys whatever is due (scaled time).
		static void RunDestroys()
		{
			for (int guard = 0; guard < 10 && pendingDestroys.Count > 0; guard++)
			{
				List<KeyValuePair<Object, double>> keep = new List<KeyValuePair<Object, double>>(), due = new List<KeyValuePair<Object, double>>();
				foreach (var p in pendingDestroys) (p.Value <= Time.timeD + 1e-6 ? due : keep).Add(p);
				pendingDestroys = keep;
				if (due.Count == 0) break;
				foreach (var p in due) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				List<GameObject> sub = Subtree(go);
				foreach (GameObject g in sub)
					foreach (Component c in g.comps.ToArray())
						if (c is MonoBehaviour mb && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable", false, null); }
				foreach (GameObject g in sub)
					foreach (Component c in g.comps.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy", false, null);
				if (go.tr.par != null) go.tr.par.kids.Remove(go.tr);
				go.tr.par = null;
				foreach (GameObject g in sub)
				{
					g.destroyed = true;
					foreach (Component c in g.comps) c.destroyed = true;
				}
			}
			else if (o is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying a Transform is not allowed: destroy its GameObject"); return; }
				if (c is MonoBehaviour mb)
				{
					if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable", false, null); }
					if (mb.awoken) Call(mb, "OnDestroy", false, null);
				}
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Prune()
		{
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			behaviours.RemoveAll(c => c.destroyed);
		}

		// ---- messages ----

		sealed class Receiver
		{
			public MethodInfo none;                                      // no parameter
			public readonly List<MethodInfo> one = new List<MethodInfo>(); // one parameter
			public readonly List<Type> types = new List<Type>();
		}
		static readonly Dictionary<(Type, string), Receiver> receivers = new Dictionary<(Type, string), Receiver>();

		// The methods of that name declared by the most derived class that declares one (any visibility).
		static Receiver Lookup(Type type, string name)
		{
			if (receivers.TryGetValue((type, name), out Receiver r)) return r;
			r = null;
			for (Type t = type; r == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					if (r == null) r = new Receiver();
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) r.none = m;
					else if (ps.Length == 1) { r.one.Add(m); r.types.Add(ps[0].ParameterType); }
				}
			receivers[(type, name)] = r;
			return r;
		}

		// Calls the named method on one behaviour; true when it has such a method. A method without a
		// parameter is called even when a value is sent. Exceptions are logged, never thrown.
		internal static bool Call(MonoBehaviour mb, string name, bool hasValue, object value)
		{
			Receiver r = Lookup(mb.GetType(), name);
			if (r == null) return false;
			MethodInfo m = null;
			object[] args = null;
			if (hasValue)
				for (int i = 0; i < r.one.Count && m == null; i++)
					if (value == null ? !r.types[i].IsValueType : r.types[i].IsInstanceOfType(value)) { m = r.one[i]; args = new[] { value }; }
			if (m == null && r.none != null) { m = r.none; args = null; }
			if (m == null && r.one.Count > 0)
			{
				Type pt = r.types[0];
				try
				{
					object arg = hasValue ? Convert.ChangeType(value, pt) : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
					m = r.one[0];
					args = new[] { arg };
				}
				catch (Exception) { Debug.LogError("Message " + name + " to " + mb + ": the value does not fit the parameter " + pt.Name); return true; }
			}
			if (m == null) return false;
			try
			{
				if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
			catch (Exception ex) { Debug.LogError(ex); }
			return true;
		}

		// SendMessage / BroadcastMessage: enabled behaviours of active objects only. A broadcast walks
		// the tree as it reaches each object, so a child that a parent's handler has just activated
		// gets the message too.
		internal static void Send(GameObject go, string name, bool hasValue, object value, SendMessageOptions options, bool broadcast)
		{
			if (!SendTo(go, name, hasValue, value, broadcast) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		static bool SendTo(GameObject go, string name, bool hasValue, object value, bool broadcast)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.comps.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && mb.on && mb.go.activeInHierarchy && Call(mb, name, hasValue, value)) received = true;
			if (broadcast)
				foreach (Transform k in go.tr.kids.ToArray())
					if (!k.go.destroyed && SendTo(k.go, name, hasValue, value, true)) received = true;
			return received;
		}

		// ---- Instantiate ----

		// Copies the object tree with its components' fields; references into the copied tree are
		// pointed at the copies. The copy is a root object, active, and wakes at once (or with the
		// scene when a scene is being built).
		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject src = original as GameObject;
			if (ReferenceEquals(src, null) && original is Component oc) src = oc.go;
			if (ReferenceEquals(src, null) || src.destroyed) { Debug.LogError("Instantiate: the object to copy is null or destroyed"); return null; }
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject copy = CloneTree(src, null, map, pairs);
			for (int i = 0; i < pairs.Count; i += 2)
			{
				CopyFields(pairs[i], pairs[i + 1], map);
				if (pairs[i] is Behaviour b) ((Behaviour)pairs[i + 1]).on = b.on;
			}
			copy.name = src.name + "(Clone)";
			copy.active = true;
			copy.tr.lp = position ?? src.tr.position;
			copy.tr.lr = position.HasValue ? Quaternion.Norm(rotation) : src.tr.rotation;
			copy.tr.ls = src.tr.lossyScale;
			Wake(Subtree(copy));
			return original is Component ? (Object)map[original] : copy;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject g = new GameObject(src.name);
			g.tag = src.tag;
			g.layer = src.layer;
			g.active = src.active;
			g.tr.lp = src.tr.lp;
			g.tr.lr = src.tr.lr;
			g.tr.ls = src.tr.ls;
			if (parent != null) { g.tr.par = parent; parent.kids.Add(g.tr); }
			map[src] = g;
			map[src.tr] = g.tr;
			foreach (Component c in src.comps)
			{
				if (c is Transform) continue;
				Component n = AddComponent(g, c.GetType(), false);
				map[c] = n;
				pairs.Add(c);
				pairs.Add(n);
			}
			foreach (Transform k in src.tr.kids) CloneTree(k.go, g.tr, map, pairs);
			return g;
		}

		// Instance fields up the class hierarchy (not the engine's bookkeeping, not [NonSerialized]).
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Object || v is Delegate) return v;
			Type t = v.GetType();
			if (v is Array a && a.Rank == 1)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object e in (IList)v) n.Add(CopyValue(e, map));
				return n;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"))
			{
				// a [Serializable] class of the game (Signal, SignalTarget...): copied field by field
				object n = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (mb.destroyed || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = mb;
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs until the next yield; a yielded IEnumerator runs nested.
		static void Step(Coroutine co)
		{
			co.lastFrame = frame;
			while (co.stack.Count > 0)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogError(ex); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				if (e.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = e.Current;
				return;
			}
			co.done = true;
		}

		// Every yield waits at least until the next frame; WWW, AsyncOperation and Coroutine until done.
		static void ResumeCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (co.lastFrame >= frame) continue;
				object w = co.wait;
				if (w is AsyncOperation op && !op.isDone || w is WWW www && !www.isDone || w is Coroutine c && !c.done) continue;
				Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}
	}
}

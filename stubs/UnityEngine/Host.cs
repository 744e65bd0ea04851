// Stand-in for the game engine (written from the game's callers): the Host API that the example
// and the tests drive (scenes, frames, keys, mouse, prefabs), and the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string loadedLevel = "";

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Non-additive load of a registered scene.
		public static void LoadScene(string name) { Load(name, false); }

		// A non-additive load destroys every root object not marked DontDestroyOnLoad (prefabs stay).
		// The builder runs with waking deferred; then every active object gets Awake, then OnEnable.
		internal static bool Load(string name, bool additive)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' is not registered");
				return false;
			}
			if (!additive)
			{
				foreach (GameObject g in objects.ToArray())
					if (!g.destroyed && g.tr.par == null && !g.prefab && !g.dontDestroy) DestroyNow(g);
				loadedLevel = name;
			}
			building++;
			try { build(); }
			catch (Exception ex) { Debug.LogError(ex); }
			finally { building--; }
			Wake(objects.FindAll(g => !g.destroyed && !IsPrefab(g)));
			return true;
		}

		// One frame of 0.02 s.
		public static void Frame()
		{
			frame++;
			Time.dtD = 0.02 * Time.timeScale;
			if (Time.timeScale > 0)
			{
				ForEach("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.started && mb.enabledCalled && !mb.destroyed)
					{
						mb.started = true;
						any = true;
						Call(mb, "Start", false, null);
					}
				if (!any) break;
			}
			ForEach("Update");
			ResumeCoroutines();
			foreach (Component c in components.ToArray())
				if (c is Animation a && !a.destroyed && a.on && a.go.activeInHierarchy) a.Advance(Time.deltaTime);
			ForEach("LateUpdate");
			RunDestroys();
			Prune();
			Input.EndFrame();
			Time.timeD += Time.dtD;
			Time.realD += 0.02;
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		static void ForEach(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.enabledCalled && !mb.destroyed) Call(mb, name, false, null);
		}

		// GetKeyDown/GetKeyUp are true during the next Frame() only; GetKey from KeyDown until KeyUp.
		public static void KeyDown(KeyCode key) { Input.down.Add(key); Input.held.Add(key); }
		public static void KeyUp(KeyCode key) { Input.up.Add(key); Input.held.Remove(key); }

		// Mouse messages reach an active object that has an enabled Collider or Collider2D.
		public static bool MouseEnter(GameObject go) { return Mouse(go, "OnMouseEnter"); }
		public static bool MouseExit(GameObject go) { return Mouse(go, "OnMouseExit"); }
		public static bool Click(GameObject go) { return Mouse(go, "OnMouseUpAsButton"); }
		static bool Mouse(GameObject go, string message)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool hit = false;
			foreach (Component c in go.comps)
				if (c is Collider col && col.enabled || c is Collider2D c2 && c2.enabled) hit = true;
			if (hit) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			return hit;
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.enabledCalled && !mb.destroyed) Call(mb, "OnApplicationPause", true, paused);
		}

		// Takes go and its tree out of the scene: never awake, never found, kept by level loads.
		public static GameObject Prefab(GameObject go)
		{
			go.transform.parent = null;
			go.prefab = true;
			Refresh(go);
			return go;
		}

		// Destroys every object (scene, DontDestroyOnLoad, prefabs), forgets the scenes, clears the
		// input and puts the time back to 0 with timeScale 1.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.tr.par == null) DestroyNow(g);
			objects.Clear();
			components.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			scenes.Clear();
			loadedLevel = "";
			frame = 0;
			building = 0;
			Input.held.Clear();
			Input.EndFrame();
			Time.timeD = Time.realD = 0;
			Time.dtD = 0.02;
			Time.timeScale = 1;
		}

		// Every live scene object (active or not, prefabs excluded), in creation order.
		public static IEnumerable<GameObject> Objects
		{
			get { return objects.FindAll(g => !g.destroyed && !IsPrefab(g)); }
		}
	}
}

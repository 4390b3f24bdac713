// Stand-in for the Unity engine's player loop: EngineHost lets a host step frames; Engine keeps the live objects and sends the messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class EngineHost {
		public static List<string> OpenedUrls { get; } = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static string ActiveSceneName { get; internal set; } = "";
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
		// Errors the engine logged (missing SendMessage receivers, exceptions in messages and coroutines, ...).
		public static List<string> Errors { get; } = new List<string>();

		// One frame: time, Start, Update, coroutines, Invoke, LateUpdate, then end of frame
		// (WaitForEndOfFrame, deferred Destroy, deferred scene loads).
		public static void Step(float deltaTime = 1f / 30f) {
			Engine.frame++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.now += Time.deltaTime;
			Time.real += deltaTime;
			(Input.down, Input.pressed) = (Input.pressed, Input.down);
			Input.pressed.Clear();
			foreach (var c in Engine.components.ToArray()) {
				if (c.destroyed || !c.onEnabled || c.started) continue;
				c.started = true;
				Engine.Message(c, "Start");
			}
			Engine.Each("Update");
			Coroutines.Tick();
			foreach (var i in Engine.invokes.ToArray()) {
				if (i.frame >= Engine.frame || Time.now < i.at) continue;
				Engine.invokes.Remove(i);
				if (i.target.destroyed) continue;
				var m = Engine.Find(i.target.GetType(), i.method, 0);
				if (m == null) Engine.Error("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else Engine.Call(i.target, m, null);
			}
			Engine.Each("LateUpdate");
			Coroutines.EndOfFrame();
			while (Engine.toDestroy.Count > 0) {
				var list = Engine.toDestroy.ToArray();
				Engine.toDestroy.Clear();
				foreach (var o in list) Engine.DestroyNow(o);
			}
			var loads = Engine.loads.ToArray();
			Engine.loads.Clear();
			foreach (var (name, mode, op) in loads) {
				Engine.Load(name, mode);
				if (op != null) op.isDone = true;
			}
			Input.down.Clear();
		}

		// Steps until that much host (unscaled) time has passed.
		public static void RunFor(float seconds, float deltaTime = 1f / 30f) {
			double end = Time.real + seconds - 1e-6;
			while (Time.real < end) Step(deltaTime);
		}

		public static void PressKey(KeyCode key) {
			Input.pressed.Add(key);
		}

		// A mouse click on the active object found by GameObject.Find: OnClick (NGUI's click) and a UI Button's onClick.
		public static bool Click(string name) {
			var go = GameObject.Find(name);
			if (go is null) return false;
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			var b = go.GetComponent<UI.Button>();
			if (b != null && b.interactable) b.onClick.Invoke();
			return true;
		}

		// A mouse drag of the active slider found by GameObject.Find to a fraction of its length.
		public static bool Drag(string name, float fraction) {
			var s = GameObject.Find(name)?.GetComponent<UI.Slider>();
			if (s is null) return false;
			s.value = fraction;
			return true;
		}

		public static void SetScreenSize(int width, int height) {
			Screen.width = width;
			Screen.height = height;
		}

		// What a scene name builds. Objects made by the builder get Awake/OnEnable when it returns, so it can fill fields first.
		public static void RegisterScene(string name, Action build) {
			Engine.scenes[name] = build;
		}

		// Loads a scene at once (single mode), to start a program.
		public static void LoadScene(string name) {
			Engine.Load(name, LoadSceneMode.Single);
		}

		public static void ApplicationPause(bool paused) {
			foreach (var c in Engine.components.ToArray()) if (!c.destroyed && c.go.activeInHierarchy) Engine.Message(c, "OnApplicationPause", paused);
		}

		// OnApplicationQuit to all, then everything is destroyed (OnDisable, OnDestroy) and PlayerPrefs are saved.
		public static void Quit() {
			foreach (var c in Engine.components.ToArray()) if (!c.destroyed && c.go.activeInHierarchy) Engine.Message(c, "OnApplicationQuit");
			foreach (var go in Engine.objects.ToArray()) if (go.tr.parentT is null) Engine.DestroyNow(go);
			PlayerPrefs.Save();
		}

		// For tests: drops every object (no messages), coroutine, Invoke, key, scene and read-out; time and settings back to their defaults.
		public static void Reset() {
			foreach (var c in Engine.components) c.destroyed = true;
			foreach (var go in Engine.objects) go.destroyed = true;
			Engine.objects.Clear();
			Engine.components.Clear();
			Engine.toDestroy.Clear();
			Engine.loads.Clear();
			Engine.scenes.Clear();
			Engine.invokes.Clear();
			Engine.building = 0;
			Engine.frame = 0;
			Coroutines.running.Clear();
			Input.pressed.Clear();
			Input.down.Clear();
			Time.now = Time.real = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1f;
			Screen.width = 1280;
			Screen.height = 720;
			PlayerPrefs.Forget();
			Platform = RuntimePlatform.WindowsPlayer;
			OpenedUrls.Clear();
			Errors.Clear();
			QuitRequested = false;
			ActiveSceneName = "";
		}
	}

	internal static class Engine {
		internal class Invocation {
			internal MonoBehaviour target;
			internal string method;
			internal double at;
			internal int frame;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static List<(string, LoadSceneMode, AsyncOperation)> loads = new List<(string, LoadSceneMode, AsyncOperation)>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static int frame;
		internal static int building;          // > 0 while a scene builder runs: Awake/OnEnable wait for its end
		internal static GameObject constructing;
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Error(string message) {
			Console.Error.WriteLine("Error: " + message);
			EngineHost.Errors.Add(message);
		}

		// The most-derived method of that name and parameter count, private ones included.
		internal static MethodInfo Find(Type type, string name, int args) {
			if (methods.TryGetValue((type, name, args), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType) {
				foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (x.Name == name && x.GetParameters().Length == args) {
						m = x;
						break;
					}
				}
			}
			return methods[(type, name, args)] = m;
		}

		// An exception in a script is logged and the frame goes on, as in Unity.
		internal static void Call(Component c, MethodInfo m, object[] args) {
			try {
				m.Invoke(c, args);
			} catch (TargetInvocationException e) {
				Error(e.InnerException.ToString());
			}
		}

		internal static void Message(Component c, string name, params object[] args) {
			var m = Find(c.GetType(), name, args.Length);
			if (m != null) Call(c, m, args.Length == 0 ? null : args);
		}

		internal static void Each(string name) {
			foreach (var c in components.ToArray()) if (!c.destroyed && c.onEnabled && c.started) Message(c, name);
		}

		internal static Component Attach(Type type, GameObject go) {
			var outer = constructing;
			constructing = go;
			Component c;
			try {
				c = (Component)Activator.CreateInstance(type, true);
			} finally {
				constructing = outer;
			}
			c.go = go;
			go.components.Add(c);
			components.Add(c);
			if (c is Transform t) go.tr = t;
			return c;
		}

		internal static Component Add(Type type, GameObject go) {
			if (type == typeof(RectTransform)) return go.tr as RectTransform ?? ReplaceTransform(go);
			var c = Attach(type, go);
			Sync(c);
			return c;
		}

		// AddComponent<RectTransform>() turns the plain Transform into a RectTransform in place.
		static RectTransform ReplaceTransform(GameObject go) {
			var old = go.tr;
			var rt = (RectTransform)Attach(typeof(RectTransform), go);
			go.components.Remove(rt);
			go.components[go.components.IndexOf(old)] = rt;
			components.Remove(old);
			old.destroyed = true;
			rt.CopyFrom(old);
			rt.parentT = old.parentT;
			if (old.parentT is not null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			rt.children = old.children;
			foreach (var child in rt.children) child.parentT = rt;
			return rt;
		}

		// Brings one component's messages in line with its state: Awake on first activation, OnEnable/OnDisable on changes;
		// a deactivated object's coroutines stop.
		internal static void Sync(Component c) {
			if (building > 0 || c.destroyed || c is Transform) return;
			if (c.go.activeInHierarchy && !c.awoken) {
				c.awoken = true;
				Message(c, "Awake");
			}
			bool on = !c.destroyed && c.isOn && c.go.activeInHierarchy;
			if (on && !c.onEnabled) {
				c.onEnabled = true;
				Message(c, "OnEnable");
			} else if (!on && c.onEnabled) {
				c.onEnabled = false;
				Message(c, "OnDisable");
			}
			if (!c.go.activeInHierarchy && c is MonoBehaviour mb) Coroutines.StopAll(mb);
		}

		internal static void SyncTree(GameObject go) {
			if (building > 0) return;
			foreach (var c in go.components.ToArray()) Sync(c);
			foreach (var t in go.tr.children.ToArray()) SyncTree(t.gameObject);
		}

		static void Tree(GameObject go, List<GameObject> list) {
			list.Add(go);
			foreach (var t in go.tr.children) Tree(t.gameObject, list);
		}

		// A GameObject goes with its children: OnDisable (where OnEnable ran) for all, then OnDestroy (where Awake ran).
		// Nothing destroys a single component, so anything else (textures, ...) is only marked.
		internal static void DestroyNow(Object o) {
			if (o is null || o.destroyed) return;
			if (!(o is GameObject go)) {
				o.destroyed = true;
				return;
			}
			var tree = new List<GameObject>();
			Tree(go, tree);
			foreach (var g in tree) {
				foreach (var c in g.components.ToArray()) {
					if (c.destroyed || !c.onEnabled) continue;
					c.onEnabled = false;
					Message(c, "OnDisable");
				}
			}
			foreach (var g in tree) foreach (var c in g.components.ToArray()) if (!c.destroyed && c.awoken) Message(c, "OnDestroy");
			foreach (var g in tree) {
				foreach (var c in g.components) {
					c.destroyed = true;
					components.Remove(c);
					if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
				}
				g.destroyed = true;
				objects.Remove(g);
			}
			go.tr.parentT?.children.Remove(go.tr);
		}

		// Single mode destroys every root that is not DontDestroyOnLoad; the builder's objects are woken when it returns.
		internal static void Load(string name, LoadSceneMode mode) {
			if (mode == LoadSceneMode.Single) {
				foreach (var go in objects.ToArray()) if (!go.destroyed && go.tr.parentT is null && !go.persistent) DestroyNow(go);
				EngineHost.ActiveSceneName = name;
			}
			if (!scenes.TryGetValue(name, out var build)) return;
			building++;
			try {
				build();
			} finally {
				building--;
			}
			if (building == 0) foreach (var c in components.ToArray()) Sync(c);
		}

		// New GameObjects and components of the same types; public and [SerializeField] fields copied, references into
		// the copied hierarchy pointing at the copies. Woken (if active) only after every field is set.
		internal static GameObject Clone(GameObject original, Dictionary<object, object> map) {
			var root = Copy(original, null, map);
			root.name = original.name + "(Clone)";
			root.tr.localPosition = original.tr.position;
			root.tr.localEulerAngles = original.tr.eulerAngles;
			foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
			SyncTree(root);
			return root;
		}

		static GameObject Copy(GameObject o, Transform parent, Dictionary<object, object> map) {
			var g = new GameObject(o.name) { active = o.active };
			map[o] = g;
			if (o.tr is RectTransform) ReplaceTransform(g);
			g.tr.CopyFrom(o.tr);
			map[o.tr] = g.tr;
			if (parent is not null) {
				g.tr.parentT = parent;
				parent.children.Add(g.tr);
			}
			foreach (var c in o.components) if (!(c is Transform)) map[c] = Attach(c.GetType(), g);
			foreach (var t in o.tr.children) Copy(t.gameObject, g.tr, map);
			return g;
		}

		// Scripts: public or [SerializeField] fields, not [NonSerialized], readonly or delegates. The stand-in's own
		// components (UI, Camera, ...): all their fields, as those stand for the engine's serialized state.
		static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
			if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !f.IsPublic && !HasSerializeField(f)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static bool HasSerializeField(FieldInfo f) {
			foreach (var a in f.CustomAttributes) if (a.AttributeType.Name == "SerializeField") return true;
			return false;
		}

		static object Remap(object v, Dictionary<object, object> map) {
			if (v is Object && map.TryGetValue(v, out var n)) return n;
			if (v is Array a && a.Rank == 1) {
				var copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return v;
		}
	}
}

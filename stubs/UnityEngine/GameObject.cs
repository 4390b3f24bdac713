// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, look-ups by name and SendMessage.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Each new object registers itself in Engine.objects and gets a Transform at once; activity is
	/// worked out up the parent chain on every read, so Find, GetComponentInChildren and
	/// SendMessage treat an object as inactive whenever any ancestor is.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true, persistent;

		public GameObject(string name) {
			this.name = name;
			Engine.objects.Add(this);
			Engine.Attach(typeof(Transform), this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && (tr.parentT is null || tr.parentT.gameObject.activeInHierarchy); } }

		// Active objects only; a name with '/' is the end of a path of parents ("page/list").
		public static GameObject Find(string name) {
			foreach (var go in Engine.objects) if (go.activeInHierarchy && go.EndsPath(name)) return go;
			return null;
		}

		bool EndsPath(string path) {
			int i = path.LastIndexOf('/');
			if (i < 0) return name == path;
			return path.Substring(i + 1) == name && tr.parentT is not null && tr.parentT.gameObject.EndsPath(path.Substring(0, i));
		}

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			Engine.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component {
			return (T)Engine.Add(typeof(T), this);
		}

		public T GetComponent<T>() {
			foreach (var c in components) if (c is T t) return t;
			return default;
		}

		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (var c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			var list = new List<T>();
			InChildren(list, true);
			return list.Count > 0 ? list[0] : default;
		}

		// Self first, then children depth-first; inactive objects are skipped.
		internal void InChildren<T>(List<T> list, bool first) {
			if (!activeInHierarchy) return;
			foreach (var c in components) {
				if (c is T t) {
					list.Add(t);
					if (first) return;
				}
			}
			foreach (var child in tr.children) {
				child.gameObject.InChildren(list, first);
				if (first && list.Count > 0) return;
			}
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, SendMessageOptions.RequireReceiver);
		}

		// Every component with a method of that name (no parameters: no caller passes a value) gets the call.
		public void SendMessage(string methodName, SendMessageOptions options) {
			bool received = false;
			if (activeInHierarchy) {
				foreach (var c in components.ToArray()) {
					var m = c.destroyed ? null : Engine.Find(c.GetType(), methodName, 0);
					if (m == null) continue;
					received = true;
					Engine.Call(c, m, null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Engine.Error("SendMessage " + methodName + " has no receiver!");
		}
	}
}

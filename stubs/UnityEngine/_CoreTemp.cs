// Stand-in for the Unity engine: THROW-AWAY minimal core declarations (ENGINE-CONTRACT.md) so the leaf compiles; deleted at merge.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		public string name { get; set; }
		public static void Destroy(Object o) {}
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !ReferenceEquals(a, b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.GetComponent<Transform>(); } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		bool on = true;
		public virtual bool enabled { get { return on; } set { on = value; } }
		public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator r) { return null; }
	}

	public class Coroutine {}

	public sealed class GameObject : Object {
		List<Component> comps = new List<Component>();
		bool active = true;
		public GameObject(string name) { this.name = name; AddComponent<Transform>(); }
		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.go = this;
			comps.Add(c);
			return c;
		}
		public T GetComponent<T>() {
			foreach (Component c in comps) if (c is T) return (T)(object)c;
			return default(T);
		}
		public void SetActive(bool v) { active = v; }
		public bool activeInHierarchy { get { return active; } }
	}

	public class Transform : Component {}
	public class RectTransform : Transform {}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Time {
		public static float time, deltaTime;
	}
}

// Stand-in for the Unity engine (UnityEngine.Object): names, deferred Destroy, cloning, and the destroyed-equals-null rule.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		string objectName = "";
		internal bool destroyed;

		// A component shares its GameObject's name, as in Unity.
		public string name {
			get { return this is Component c && c.gameObject is not null ? c.gameObject.name : objectName; }
			set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else objectName = value; }
		}

		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}
		public static implicit operator bool(Object o) {
			return o is not null && !o.destroyed;
		}
		public override bool Equals(object other) {
			return other is Object o ? this == o : other is null && destroyed;
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		// Deferred to the end of the frame; null and already destroyed objects are ignored.
		public static void Destroy(Object obj) {
			if (obj) Engine.toDestroy.Add(obj);
		}

		// Callers pass GameObjects.
		public static void DontDestroyOnLoad(Object target) {
			((GameObject)target).persistent = true;
		}

		// Clones a GameObject hierarchy; for a component, clones its GameObject and returns the matching component.
		public static T Instantiate<T>(T original) where T : Object {
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (original is GameObject go) return (T)(object)Engine.Clone(go, map);
			if (original is Component c) {
				Engine.Clone(c.gameObject, map);
				return (T)map[c];
			}
			throw new NotSupportedException("Instantiate: only GameObjects and components can be cloned");
		}

		// The components of that type on active GameObjects.
		public static T[] FindObjectsOfType<T>() where T : Object {
			var list = new List<T>();
			foreach (var go in Engine.objects) if (go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}
	}
}

// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, Transform, RectTransform): the parts a GameObject is made of.
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		// Set before the constructor body runs, so a constructor can already reach its GameObject.
		internal GameObject go = Engine.constructing;
		internal bool awoken, started, onEnabled;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.tr; } }

		public T GetComponent<T>() {
			return go.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			var list = new List<T>();
			go.InChildren(list, false);
			return list.ToArray();
		}

		internal virtual bool isOn { get { return true; } }
	}

	public class Behaviour : Component {
		internal bool enabledField = true;

		public virtual bool enabled {
			get { return enabledField; }
			set {
				if (enabledField == value) return;
				enabledField = value;
				if (go is not null) Engine.Sync(this);
			}
		}
		public bool isActiveAndEnabled { get { return enabledField && !destroyed && go is not null && go.activeInHierarchy; } }

		internal override bool isOn { get { return enabledField; } }
	}

	// No rotation or scale maths: a world position is the parent's world position plus the local one.
	public class Transform : Component {
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get; set; }

		public Vector3 position {
			get { return parentT is null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT is null ? value : value - parentT.position; }
		}
		public Vector3 eulerAngles {
			get { return parentT is null ? localEulerAngles : parentT.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parentT is null ? value : value - parentT.eulerAngles; }
		}

		// Keeps the world position, as Unity's parent setter does.
		public Transform parent {
			get { return parentT; }
			set {
				if (ReferenceEquals(parentT, value)) return;
				Vector3 p = position, e = eulerAngles;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				position = p;
				eulerAngles = e;
				Engine.SyncTree(go);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			return children[index];
		}

		// "a/b" paths; inactive children are found too.
		public Transform Find(string n) {
			Transform t = this;
			foreach (var part in n.Split('/')) {
				Transform next = null;
				foreach (var c in t.children) {
					if (c.name == part) {
						next = c;
						break;
					}
				}
				if (next is null) return null;
				t = next;
			}
			return t;
		}

		internal virtual void CopyFrom(Transform t) {
			localPosition = t.localPosition;
			localScale = t.localScale;
			localEulerAngles = t.localEulerAngles;
		}
	}

	// Anchors and pivot at the centre: anchoredPosition is the local x/y and rect is centred on the pivot.
	public class RectTransform : Transform {
		public Vector2 sizeDelta { get; set; }

		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		internal override void CopyFrom(Transform t) {
			base.CopyFrom(t);
			if (t is RectTransform r) sizeDelta = r.sizeDelta;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine.UI widgets and UnityEngine.Events): widget state only, nothing drawn; clicks come through onClick.Invoke().
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) {
			calls.Add(call);
		}

		public void Invoke() {
			foreach (UnityAction call in calls.ToArray()) call();
		}

		// Drops the listeners added in code (Unity keeps those its Inspector made; the stand-in does not tell them apart).
		public void RemoveAllListeners() {
			calls.Clear();
		}
	}

	public class UnityEvent<T0> {
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) {
			calls.Add(call);
		}

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public abstract class Graphic : MonoBehaviour {
		public Color color { get; set; } = new Color(1, 1, 1, 1);
		public bool raycastTarget { get; set; } = true;

		// Not faded over time: the target colour is taken at once (its alpha only with useAlpha).
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {
			color = new Color(targetColor.r, targetColor.g, targetColor.b, useAlpha ? targetColor.a : color.a);
		}
	}

	public class Text : Graphic {
		public string text { get; set; }
	}

	public class Image : Graphic {
		float fill = 1;

		public Sprite sprite { get; set; }
		public float fillAmount { get { return fill; } set { fill = Math.Clamp(value, 0f, 1f); } }
	}

	public class RawImage : Graphic {
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Selectable : MonoBehaviour {
		public bool interactable { get; set; } = true;
		public Image image { get; set; }

		// The event system's selection: no input device moves from it and nothing reads it, so it is not kept.
		public void Select() {}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public bool isOn { get; set; }
	}

	public class Slider : Selectable {
		float v;

		public RectTransform fillRect { get; set; }
		public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
		// Like the engine, a changed value raises onValueChanged, whether a drag or a script set it.
		public float value {
			get { return v; }
			set {
				float n = Math.Clamp(value, 0f, 1f);
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class CanvasScaler : MonoBehaviour {
		public float matchWidthOrHeight { get; set; }
	}
}

// Stand-in for NGUI's UIEventListener: forwards the clicks an object gets (the "OnClick" message) to a delegate.
using UnityEngine;

public class UIEventListener : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick() {
		Collider c = GetComponent<Collider>();
		if (onClick != null && (c == null || c.enabled)) onClick(gameObject);
	}
}

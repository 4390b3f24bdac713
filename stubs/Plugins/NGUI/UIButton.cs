// Stand-in for NGUI's UIButton: a click ("OnClick") runs its onClick list while it is enabled; isEnabled is its
// collider's switch, so the click receivers on it (UIEventListener) stop or go on too.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool isEnabled {
		get {
			Collider c = GetComponent<Collider>();
			return enabled && (c == null || c.enabled);
		}
		set {
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}

	void OnClick() {
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

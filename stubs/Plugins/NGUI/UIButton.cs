// Stand-in for NGUI's UIButton: runs onClick when clicked (the "OnClick" message) while it is enabled;
// isEnabled also switches the object's collider, so other click receivers on it stop too.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool on = true;

	public bool isEnabled {
		get { return on; }
		set {
			on = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}

	void OnClick() {
		if (on && enabled) EventDelegate.Execute(onClick);
	}
}

// Stand-in for NGUI's UIToggle: an on/off state; onChange runs when the value changes. Toggles of one group (not 0)
// are radio buttons: turning one on turns the others off first, and a click only turns it on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public int group;
	bool mValue;

	public bool value {
		get { return mValue; }
		set {
			if (mValue == value) return;
			if (value && group != 0)
				foreach (UIToggle t in FindObjectsOfType<UIToggle>()) if (t != this && t.group == group) t.value = false;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick() {
		value = group != 0 || !value;
	}
}

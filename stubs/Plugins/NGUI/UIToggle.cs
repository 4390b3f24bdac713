// Stand-in for NGUI's UIToggle: an on/off state; onChange runs when the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public bool value {
		get { return mValue; }
		set {
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

// Stand-in for NGUI's UIButton: isEnabled switches the object's collider, so the click receivers on it
// (UIEventListener) stop or go on. Nothing adds to its own onClick, so that list is not rebuilt.
using UnityEngine;

public class UIButton : MonoBehaviour {
	public bool isEnabled {
		set {
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}
}

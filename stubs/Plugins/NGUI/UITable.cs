// Stand-in for NGUI's UITable: lays its active children out in one column, top down, each as tall as
// the first widget in it; repositionNow asks for that on the next LateUpdate.
using UnityEngine;

public class UITable : MonoBehaviour {
	public bool repositionNow;

	void LateUpdate() {
		if (repositionNow) Reposition();
	}

	public void Reposition() {
		repositionNow = false;
		float y = 0;
		for (int i = 0; i < transform.childCount; i++) {
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(0, y, 0);
			UIWidget w = t.gameObject.GetComponentInChildren<UIWidget>();
			if (w != null) y -= w.height;
		}
	}
}

// Stand-in for NGUI's UICamera: the selected object and the stack of dialogs that took the selection.
// Selecting an object hovers it ("OnHover", as keyboard navigation does) and clicks it when its UIKeyNavigation says clickOnSelect.
// A scene's UICamera moves the selection along its UIKeyNavigation links on the arrow keys and clicks it on Return,
// when it lies in the current dialog (or none is open).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour {
	static GameObject selected;
	// each entry: the dialog and the selection it took over
	static List<KeyValuePair<GameObject, GameObject>> dialogs = new List<KeyValuePair<GameObject, GameObject>>();

	public static GameObject selectedObject {
		get { return selected; }
		set {
			selected = value;
			if (value == null) return;
			value.SendMessage("OnHover", SendMessageOptions.DontRequireReceiver);
			UIKeyNavigation nav = value.GetComponent<UIKeyNavigation>();
			if (nav != null && nav.clickOnSelect) value.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	// The dialog that took the selection last, or null.
	static GameObject Top { get { return dialogs.Count > 0 ? dialogs[dialogs.Count - 1].Key : null; } }

	void Update() {
		if (selected == null || !selected.activeInHierarchy) return;
		GameObject top = Top;
		Transform t = selected.transform;
		while (top != null && t != null && t.gameObject != top) t = t.parent;
		if (t == null) return;
		if (Input.GetKeyDown(KeyCode.Return)) {
			selected.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return;
		}
		UIKeyNavigation nav = selected.GetComponent<UIKeyNavigation>();
		if (nav == null) return;
		GameObject next = Input.GetKeyDown(KeyCode.UpArrow) ? nav.onUp : Input.GetKeyDown(KeyCode.DownArrow) ? nav.onDown
			: Input.GetKeyDown(KeyCode.LeftArrow) ? nav.onLeft : Input.GetKeyDown(KeyCode.RightArrow) ? nav.onRight : null;
		if (next != null && next.activeInHierarchy) selectedObject = next;
	}

	public static void PushSelection(GameObject go) {
		dialogs.Add(new KeyValuePair<GameObject, GameObject>(go, selected));
	}

	// Leaves the top dialog and gives the selection back to what had it before.
	public static void PopSelection() {
		if (dialogs.Count == 0) return;
		GameObject prev = dialogs[dialogs.Count - 1].Value;
		dialogs.RemoveAt(dialogs.Count - 1);
		selected = prev;
	}

	// True when go is the top dialog; null is current when no dialog is open (a destroyed one counts as null).
	public static bool IsCurrentDialog(GameObject go) {
		return Top == go;
	}
}

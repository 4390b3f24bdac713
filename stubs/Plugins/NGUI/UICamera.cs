// Stand-in for NGUI's UICamera: the selected object and the stack of dialogs that took the selection.
// Selecting an object hovers it ("OnHover", as keyboard navigation does) and clicks it when its UIKeyNavigation says clickOnSelect.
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
		GameObject top = dialogs.Count > 0 ? dialogs[dialogs.Count - 1].Key : null;
		return top == go;
	}
}

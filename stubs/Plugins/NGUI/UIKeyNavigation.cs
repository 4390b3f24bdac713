// Stand-in for NGUI's UIKeyNavigation: the objects key navigation moves to from this one; an enabled
// startsSelected one takes the selection, and a clickOnSelect one is clicked when selected (see UICamera).
using UnityEngine;

public class UIKeyNavigation : MonoBehaviour {
	public GameObject onUp;
	public GameObject onDown;
	public GameObject onLeft;
	public GameObject onRight;
	public bool startsSelected;
	public bool clickOnSelect;

	void OnEnable() {
		if (startsSelected) UICamera.selectedObject = gameObject;
	}
}

// Stand-in for NGUI's UIScrollView: moves its content (this transform) vertically; it cannot be pulled
// above where it started, and ResetPosition puts it back there.
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	Vector3 origin;
	bool hasOrigin;

	void Start() {
		Origin();
	}

	Vector3 Origin() {
		if (!hasOrigin) {
			origin = transform.localPosition;
			hasOrigin = true;
		}
		return origin;
	}

	public void ResetPosition() {
		transform.localPosition = Origin();
	}

	public void MoveRelative(Vector3 relative) {
		Origin();
		transform.localPosition = transform.localPosition + relative;
	}

	// A positive delta moves on towards the later (lower) items.
	public void Scroll(float delta) {
		MoveRelative(new Vector3(0, delta, 0));
		RestrictWithinBounds(false);
	}

	public bool RestrictWithinBounds(bool instant) {
		Vector3 p = transform.localPosition;
		if (p.y >= Origin().y) return false;
		transform.localPosition = new Vector3(p.x, Origin().y, p.z);
		return true;
	}
}

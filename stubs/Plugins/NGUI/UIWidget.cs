// Stand-in for NGUI's UIWidget: the base of drawn widgets, with its size in pixels.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public int width;
	public int height;
}

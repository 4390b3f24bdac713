// Stand-in for NGUI's UIAnchor: only enabled by the scripts; its placing against the screen's sides is not rebuilt.
using UnityEngine;

public class UIAnchor : MonoBehaviour {
}

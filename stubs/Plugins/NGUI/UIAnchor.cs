// Stand-in for NGUI's UIAnchor: only enabled by the scripts; it does not place anything against the screen's sides.
using UnityEngine;

public class UIAnchor : MonoBehaviour {
}

// Stand-in for NGUI's UIRoot: the top of a UI, with the screen heights it scales between.
using UnityEngine;

public class UIRoot : MonoBehaviour {
	public int maximumHeight = 1536;
	public int minimumHeight = 320;
}

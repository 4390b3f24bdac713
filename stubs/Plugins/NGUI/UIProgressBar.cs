// Stand-in for NGUI's UIProgressBar: a bar showing a value from 0 to 1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour {
	float mValue;

	public float value {
		get { return mValue; }
		set { mValue = System.Math.Clamp(value, 0f, 1f); }
	}
}

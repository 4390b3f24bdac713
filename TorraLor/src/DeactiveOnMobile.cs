/*
 * On Android or iOS device builds, turns off its own GameObject at startup, but never does so in
 * the editor.
 */
using UnityEngine;

public class DeactiveOnMobile : MonoBehaviour {
    	// Use this for initialization
	void Start () {
        if (!Application.isEditor)
        {
            if (   Application.platform == RuntimePlatform.Android 
                || Application.platform == RuntimePlatform.IPhonePlayer )
            {
                this.gameObject.SetActive(false);
            }
        }
	}
}

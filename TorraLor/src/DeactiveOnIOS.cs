/*
 * On an iOS device build, turns off its own GameObject at startup, but leaves it active in the
 * editor.
 */
using UnityEngine;

public class DeactiveOnIOS : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if ( !Application.isEditor && Application.platform == RuntimePlatform.IPhonePlayer )
        {
            this.gameObject.SetActive(false);
        }
	}
}

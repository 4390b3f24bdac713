/*
 * Shows the local time as HH:mm on a label, refreshing it once every 60 seconds from a coroutine
 * started in Start.
 */
using UnityEngine;
using System.Collections;

public class timer : MonoBehaviour {

    public UILabel timerui;
	// Use this for initialization
	void Start () {

        StartCoroutine(GetTime());
	}

    IEnumerator GetTime()
    {
        while(true)
        {
            var time = System.DateTime.Now;
            timerui.text = time.ToString("HH:mm");
            // The wait does not line up with minute boundaries, so the label can lag the clock by
            // up to a minute.
            yield return new WaitForSeconds(60);
        }
    }
}

// The fitness games' clock: shows minutes and seconds as "mm:ss".
using UnityEngine;
using UnityEngine.UI;

public class TimeUI : MonoBehaviour
{
	public Text timeLabel;

	public void SetTime(int min, int sec)
	{
		timeLabel.text = string.Format("{0:D2}:{1:D2}", min, sec);
	}
}

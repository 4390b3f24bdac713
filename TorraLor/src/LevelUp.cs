// The fitness games' level-up notice: shows "LEVEL n" for showTime seconds.
using UnityEngine;
using UnityEngine.UI;

public class LevelUp : MonoBehaviour
{
	public Text label;
	public float showTime = 1.5f;
	float hideTime;

	public void ShowLevelUp(int level)
	{
		label.text = "LEVEL " + level;
		label.gameObject.SetActive(true);
		hideTime = Time.time + showTime;
	}

	void Update()
	{
		if (label.gameObject.activeSelf && Time.time >= hideTime)
			label.gameObject.SetActive(false);
	}
}

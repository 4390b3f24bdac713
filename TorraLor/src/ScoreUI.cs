// The fitness games' score display: with tween the number counts to the new score in tweenTime seconds.
using UnityEngine;
using UnityEngine.UI;

public class ScoreUI : MonoBehaviour
{
	public Text scoreLabel;
	public float tweenTime = 0.5f;
	int shown, from, target;
	float startTime;

	public void ShowScore(int score, bool tween)
	{
		from = shown;
		target = score;
		startTime = Time.time;
		if (!tween)
			show(score);
	}

	void Update()
	{
		if (shown != target)
			show(from + (int)((target - from) * Mathf.Clamp01((Time.time - startTime) / tweenTime)));
	}

	void show(int score)
	{
		shown = score;
		scoreLabel.text = score.ToString();
	}
}

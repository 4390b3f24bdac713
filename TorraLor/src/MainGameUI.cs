using System;
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using privodex.fenvitix.fs;

// The session screen of a video lesson: the training layout of the chosen screen mode, the tutorial
// panel that fits the screen's aspect, the help panel, the purchase notice and the four players.
public class MainGameUI : MonoBehaviour
{
	public PurchaseUI purchaseUI;
	public GameObject traning;
	public GameObject help;

	// One layout per GameConfig.ScreenMode (One, Two, Three).
	public GameUILayout[] trainLayouts;
	public GameUILayout currentTrainLayout;

	// Tutorial panels and the screen aspect (width / height) each is laid out for.
	public TutorialUI[] tutorialUIs;
	public float[] tutorialAspects;
	public TutorialUI currentTutorialUI;

	public MediaPlayer frontVideo;
	public MediaPlayer sideVideo;
	public MediaPlayer tutorialVideo;
	public MediaPlayer helpVideo;

	// Picks the layout of the screen mode and hides the others; the caller shows the picked one.
	public void ActiveLayout(int screenMode)
	{
		for (int i = 0; i < trainLayouts.Length; i++)
		{
			if (i != screenMode) trainLayouts[i].gameObject.SetActive(false);
		}
		currentTrainLayout = trainLayouts[screenMode];
	}

	// Picks the tutorial panel whose aspect is nearest; it shows only in tutorial mode.
	public void ActiveTutorial(float aspect)
	{
		int best = 0;
		for (int i = 1; i < tutorialUIs.Length; i++)
		{
			if (Math.Abs(tutorialAspects[i] - aspect) < Math.Abs(tutorialAspects[best] - aspect)) best = i;
		}
		for (int i = 0; i < tutorialUIs.Length; i++)
		{
			if (i != best) tutorialUIs[i].gameObject.SetActive(false);
		}
		currentTutorialUI = tutorialUIs[best];
		currentTutorialUI.gameObject.SetActive(GameMode.gameMode == GameMode.GameModeType.Tutorial);
	}

	public void Hide()
	{
		traning.SetActive(false);
		help.SetActive(false);
		if (currentTutorialUI != null) currentTutorialUI.gameObject.SetActive(false);
	}
}

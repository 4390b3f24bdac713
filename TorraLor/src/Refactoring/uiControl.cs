// The fitness game's link to the common game UI: Loading gives it the session's settings once
// the game's scene is in, and it sets up the session clock, level and score that FitnessGaming shows.
using UnityEngine;
using QUARORIO_GAME1.uiControl;

namespace Refactoring
{
	public class uiControl : MonoBehaviour
	{
		public static uiControl instance;
		// the level the game starts at
		public int gameLevel = 1;

		uiControl()
		{
			instance = this;
		}

		void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		// The session runs `seconds`, counted as timingType says, from gameLevel and score 0. The score is rated
		// (ScoreType.score) and shown counting up (AddMode.smooth); with LevelType.unable the game raises the level
		// itself, so scoreTbl (the scores of each level) does not drive it.
		public void MyUI_init(int seconds, ScoreType scoreType, LevelType levelType, LevelMode levelMode, TimingType timingType, AddMode addMode, int[] scoreTbl)
		{
			FitnessGaming.instance.SetGameTime(seconds, timingType);
			FitnessGaming.instance.SetLevel(gameLevel);
			FitnessGaming.instance.SetScore(0, false);
		}
	}
}

// The hand-wave game's control (gaps/own.md 2.9): handcontrol targets score through it, into the common game UI's
// score (FitnessGameLogical.gameScore).
using UnityEngine;

namespace TorraLor
{
	public class mycontrol : MonoBehaviour
	{
		public QUARORIO_GAME1.soundControl soundcontrol;
		public int plusScore = 100;
		public int minusScore = 50;

		// a target waved away
		public void score_plus()
		{
			FitnessGameLogical.instance.changeColorAndScore(FitnessGameLogical.instance.gameScore + plusScore);
		}

		// a target missed: the score drops (not below 0) and the bar flashes red
		public void score_minus()
		{
			FitnessGameLogical.instance.changeColor();
			FitnessGameLogical.instance.SetScore(System.Math.Max(0, FitnessGameLogical.instance.gameScore - minusScore));
		}
	}
}

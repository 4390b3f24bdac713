// The hand-wave game's control on "MainControl": Loading hands it the game ("StartHelp") and it
// hands the flow back; while the session runs it puts up handcontrol targets, one at a time at its places in turn,
// which score through it into the common game UI's score (FitnessGameLogical.gameScore).
using UnityEngine;

namespace TorraLor
{
	public class mycontrol : MonoBehaviour
	{
		public QUARORIO_GAME1.soundControl soundcontrol;
		public int plusScore = 100;
		public int minusScore = 50;
		// the target the level holds (inactive), put up at each place in turn
		public handcontrol target;
		public Vector3[] places;
		handcontrol current;
		int next;

		// Loading turned the flow's object off once the level was in: it is turned on again and the game starts
		// (calibration, then the session).
		void StartHelp()
		{
			FitnessGameLogical.instance.gameObject.SetActive(true);
			FitnessGameLogical.instance.StartGame();
		}

		// While the session runs, the next target goes up when the last one is gone.
		void Update()
		{
			if (current || !FitnessGameLogical.instance || FitnessGameLogical.instance.fsm.ActiveStateName != "Gaming")
				return;
			current = Instantiate(target);
			current.transform.parent = target.transform.parent;
			current.transform.position = places[next++ % places.Length];
			current.gameObject.SetActive(true);
			current.restart();
		}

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

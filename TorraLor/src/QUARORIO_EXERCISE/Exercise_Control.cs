// The exercise game's control on "Exercise_UI": it shows the camera picture; once calibration
// ends ("finishAdjust") it counts the player's moves in the shake area until the session time is up, then ends it.
using UnityEngine;
using UnityEngine.UI;

namespace QUARORIO_EXERCISE
{
	public class Exercise_Control : MonoBehaviour
	{
		public RawImage cameraView;
		public Text countLabel;
		// a move is the motion in the area rising above this
		public int moveValue = 3;
		bool running, moving;

		public void initCam()
		{
			cameraView.texture = TortaLinManager.instance.webCamera.cameraTexture;
			cameraView.enabled = true;
		}

		void finishAdjust()
		{
			running = true;
			FitnessGameLogical.instance.gameCalorie = 0;
			countLabel.text = "0";
		}

		// Each move counts as one calorie (the Exercise result takes gameCalorie as it is).
		void Update()
		{
			if (!running)
				return;
			TortaLinCamera cam = TortaLinManager.instance.webCamera;
			bool now = cam.shakeAreas.Count > 0 && cam.shakeAreas[0].shake > moveValue;
			if (now && !moving)
			{
				FitnessGameLogical.instance.gameCalorie++;
				countLabel.text = FitnessGameLogical.instance.gameCalorie.ToString();
			}
			moving = now;
			if (FitnessGaming.instance.currTime >= FitnessGaming.instance.gameTime)
			{
				running = false;
				FitnessGaming.instance.GameEnd();
			}
		}
	}
}

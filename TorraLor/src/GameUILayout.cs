using UnityEngine;
using UnityEngine.UI;

namespace privodex.fenvitix.fs
{
	// One training layout of the session UI (one per screen mode). Its first three children are the
	// background, the second camera view and the user camera view, in that order (GameStart.Restart).
	public class GameUILayout : MonoBehaviour
	{
		public GameObject title;
		public RawImage userCam;
		public RawImage otherUserCam;
		public RawImage videoMask;
		public RawImage camMask;
		public Text gameName;
		public Text similar;
		public Text time;
		public Image segmentTime;
		// One bar and its frame per motion check level: High, Normal, Low.
		public Image[] realTimeSimilarRight;
		public GameObject[] SimilarRightGameObject;
		public Tip tip;
		public Button goTutorial;
		public GameObject noBuy;
		public GameObject noCam;
	}
}

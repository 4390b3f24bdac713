/*
 * Opens Kinect 0 at 640x480 and copies each frame into a matching texture; when the returned
 * player is tracked, its head joint is logged. The device closes on pause and quit and reopens on
 * resume with the same settings.
 */
using UnityEngine;
using NativeCamera;

public class Test2 : MonoBehaviour {
	Texture2D texture;
	int kinectIndex = 0;
	bool playerByAlpha = true;

	void Start () {
		Debug.Log(string.Format("Kinect count = {0}", Kinect.count));
		Kinect.open(kinectIndex, KinectSize.KS_640X480, playerByAlpha);
		texture = new Texture2D(640, 480, TextureFormat.RGBA32, false, true);
		GetComponent<GUITexture>().texture = texture;
	}
	
	void Update () {
		Kinect.update(texture);
		KinectPlayer player = new KinectPlayer();
		int count = Kinect.getPlayer(out player);
		if (count > 0 && player.state == KinectTrack.KT_TRACKED) {
			Vec4 head = player.skeletons[(int)KinectSkeleton.KS_HEAD].skeleton;
			Debug.Log(string.Format("head = {0}x{1}x{2}x{3}, ", head.x, head.y, head.z, head.w));
		}
	}


	void OnApplicationPause(bool pause) {
		if (pause) {
			Kinect.close();
		} else {
			Kinect.open(kinectIndex, KinectSize.KS_640X480, playerByAlpha);
		}
	}

	void OnApplicationQuit() {
		Kinect.close();
	}
}

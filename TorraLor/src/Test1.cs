/*
 * Opens native camera 0 at 640x480, logs the open result, then shows the app's data paths on a
 * button filling the lower half of the screen until pressed. Each frame copies the camera image
 * into a texture sized to the camera's actual resolution and asks for shake in a 200x200 region at
 * the origin, logging position and direction when shake is positive. The camera closes on pause
 * and quit and reopens on resume.
 */
using UnityEngine;
using NativeCamera;
using Camera = NativeCamera.Camera;

public class Test1 : MonoBehaviour {
	Texture2D texture;
	Size cameraSize;
	int cameraIndex = 0;
	int rtn;
	string errStr;

	bool msgShow;

	void Start () {
		cameraSize = new Size(640, 480);
		Camera.open(cameraIndex, cameraSize, true);
		rtn = Camera.getLastError(out errStr);
		Debug.Log(string.Format("rtn={0}, errStr={1}", rtn, errStr));
		errStr = Application.persistentDataPath + ":" + Application.streamingAssetsPath;
		cameraSize = Camera.size;
		Debug.Log(string.Format("Camera Size = {0} x {1}", cameraSize.w, cameraSize.h)); 
		texture = new Texture2D(cameraSize.w, cameraSize.h, TextureFormat.RGBA32, false, true);
		GetComponent<GUITexture>().texture = texture;
		Debug.Log(WebCamTexture.devices[0].name);
	}

	void OnGUI() {
		if (!msgShow && GUI.Button(new Rect(0, Screen.height / 2, Screen.width, Screen.height/2), string.Format("rtn={0}, errStr={1}", rtn, errStr))) {
			msgShow = true;
		}
	}
	
	void Update () {
		Camera.update(texture);
		Point center = new Point(0,0);
		Point pos = new Point(0,0);
		Point direction = new Point(0,0);
		Size size = new Size(200,200);
		int shake = Camera.shake(center, size, out pos, out direction);
		if (shake > 0) {
			Debug.Log(string.Format("shake={0}, center=({1},{2}), direction=({3},{4})", shake, pos.x, pos.y, direction.x, direction.y));
		}
	}

	void OnApplicationPause(bool pause) {
		if (pause) {
			Camera.close();
		} else {
			Camera.open(cameraIndex, cameraSize, true);
		}
	}

	void OnApplicationQuit() {
		Camera.close();
	}
}

// The fitness games' camera: setting currentState opens or closes the NativeCamera device with the
// options set before it; while open, each frame it shows the picture in cameraTexture and measures every shake area.
using System.Collections.Generic;
using UnityEngine;
using NSize = NativeCamera.Size;
using NPoint = NativeCamera.Point;
using NCamera = NativeCamera.Camera;
using Kinect = NativeCamera.Kinect;
using KinectSize = NativeCamera.KinectSize;

public class TortaLinCamera : MonoBehaviour
{
	public enum State { NC_OPEN, NC_CLOSE }

	// An area of the camera picture. position is in pixels of a 640x480 picture, rows from the top (scaled to the size opened).
	public class ShakeArea
	{
		public Rect position;
		public bool useCenter;
		public bool useDirection;
		// pixels that moved in the area in the last camera frame
		public int shake;
		// with useCenter: the middle of the motion, in the pixels of position
		public Vector2 center;
		// with useDirection: the way the motion goes; x > 0 is to the right of the picture, y > 0 downwards
		public Vector2 direction;
	}

	// True while the camera could not be opened: the calibration steps then pass without it.
	public static bool disable = false;

	public List<ShakeArea> shakeAreas = new List<ShakeArea>();
	public bool useKinectAsWebCamera = false;
	public bool isMirror = false;
	public bool useFrontCamera = false;
	public Material cameraMaterial;
	public Texture2D cameraTexture;

	State state = State.NC_CLOSE;
	bool kinectOpened;
	NSize size;

	public State currentState
	{
		get { return state; }
		set
		{
			// Closing lets go of a camera that did not open too, so a later session does not pass calibration for it.
			if (value == State.NC_CLOSE)
				disable = false;
			if (value == state)
				return;
			state = value;
			if (state == State.NC_OPEN)
				open();
			else
				close();
		}
	}

	// The size follows GameConfig.camerasize (0: 640x480, 1: 960x720); the Kinect gives 640x480. The front camera
	// is the one the settings choose (GameConfig.currCameraIndex), otherwise the first one.
	void open()
	{
		int ret;
		kinectOpened = useKinectAsWebCamera;
		if (kinectOpened)
		{
			size = new NSize(640, 480);
			ret = Kinect.open(0, KinectSize.KS_640X480, false);
		}
		else
		{
			size = GameConfig.camerasize == 1 ? new NSize(960, 720) : new NSize(640, 480);
			ret = NCamera.open(useFrontCamera ? GameConfig.currCameraIndex : 0, size, true);
			size = NCamera.size;
		}
		disable = ret != 0;
		if (disable)
		{
			Debug.Log("TortaLinCamera: the camera did not open (" + ret + ")");
			state = State.NC_CLOSE;
			return;
		}
		if (!cameraTexture || cameraTexture.width != size.w || cameraTexture.height != size.h)
			cameraTexture = new Texture2D(size.w, size.h, TextureFormat.RGBA32, false);
		// The Kinect's picture reaches the motion measurement through the texture.
		if (kinectOpened)
			NCamera.openWebcamTexture(cameraTexture, size);
		NCamera.innersize = new NSize(size.w / 2, size.h / 2);
		if (!cameraMaterial)
			cameraMaterial = new Material(Shader.Find("Unlit/Texture"));
		cameraMaterial.mainTexture = cameraTexture;
	}

	void close()
	{
		if (kinectOpened)
		{
			Kinect.close();
			NCamera.closeWebcamTexture();
		}
		else
		{
			NCamera.close();
		}
		foreach (ShakeArea a in shakeAreas)
		{
			a.shake = 0;
			a.direction = new Vector2(0, 0);
		}
	}

	void Update()
	{
		if (state != State.NC_OPEN)
			return;
		bool drawn = kinectOpened || NCamera.newFrame;
		if (kinectOpened)
			Kinect.update(cameraTexture);
		else if (drawn)
			NCamera.update(cameraTexture);
		// The motion is taken before the picture is mirrored.
		NCamera.processShakeData();
		if (isMirror && drawn)
			mirror(cameraTexture);

		// The motion is kept unmirrored, so a mirrored picture's area is looked up on the other side.
		float s = size.w / 640f;
		foreach (ShakeArea a in shakeAreas)
		{
			Rect r = a.position;
			float x = isMirror ? 640 - r.x - r.width : r.x;
			NPoint c, d;
			a.shake = NCamera.shake(new NPoint((int)(x * s), (int)(r.y * s)), new NSize((int)(r.width * s), (int)(r.height * s)), out c, out d);
			if (a.useCenter)
				a.center = new Vector2(isMirror ? 640 - c.x / s : c.x / s, c.y / s);
			if (a.useDirection)
				a.direction = new Vector2(isMirror ? -d.x : d.x, d.y);
		}
	}

	void mirror(Texture2D tex)
	{
		Color32[] px = tex.GetPixels32();
		int w = tex.width;
		for (int row = 0; row < px.Length; row += w)
			System.Array.Reverse(px, row, w);
		tex.SetPixels32(px);
		tex.Apply();
	}

	void OnDestroy()
	{
		currentState = State.NC_CLOSE;
	}
}

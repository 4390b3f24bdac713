// The fitness games' camera manager: one object, made on first use and kept across scenes, that holds the web camera and the Kinect.
using UnityEngine;
using Kinect = NativeCamera.Kinect;

public class TortaLinManager : MonoBehaviour
{
	public class KinectSensor
	{
		// number of Kinect sensors present
		public int count { get { return Kinect.count; } }
	}

	static TortaLinManager _instance;

	public TortaLinCamera webCamera;
	public KinectSensor kinect = new KinectSensor();

	public static TortaLinManager instance
	{
		get
		{
			if (!_instance)
			{
				GameObject go = new GameObject("TortaLinManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TortaLinManager>();
				_instance.webCamera = go.AddComponent<TortaLinCamera>();
			}
			return _instance;
		}
	}
}

// The motion-scoring scene, the Movie recording scene and the camera and Kinect test scenes, laid out as the Inspector wires them.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class MotionScenes {
	public const float MovieFps = 15;

	// MotionDirectorTest with its MotionDetector, four views, the routine's movie, its sound as the clock, the record and the segments.
	public static MotionDirectorTest Scoring(MovieTexture movie, TextAsset record, TextAsset segments) {
		GameObject go = new GameObject("MotionDirector");
		MotionDirectorTest t = go.AddComponent<MotionDirectorTest>();
		t.director = go.AddComponent<MotionDetector>();
		t.cam = View("Camera");
		t.video = View("Video");
		t.recodeView = View("Record");
		t.camBin = View("Movement");
		t.movie = movie;
		t.audio = go.AddComponent<AudioSource>();
		t.audio.clip = movie.audioClip;
		t.recod = record;
		t.segments = segments;
		return t;
	}

	// The Movie scene: the views it finds by name, the Score text, and the Movie beside its AudioSource.
	public static Movie Recorder(MovieTexture movie, Movie.JobType job, int keyFps) {
		foreach (string n in new[] { "Video", "Movement", "Key", "Key2", "Right", "Wrong", "Diff", "WebCamera" }) View(n);
		new GameObject("Score").AddComponent<Text>();
		GameObject go = new GameObject("Movie");
		go.AddComponent<AudioSource>();
		Movie m = go.AddComponent<Movie>();
		m.movieTexture = movie;
		m.jobType = job;
		m.keyFps = keyFps;
		return m;
	}

	// Movie gives its views their textures under a property id the stand-in does not show, so they are read from it.
	public static Color32[] Shown(Movie m, string texture) {
		return ((Texture2D)typeof(Movie).GetField(texture, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m)).GetPixels32();
	}

	// The camera (Test1) or Kinect (Test2) test scene: the script beside the GUITexture it shows its texture in.
	public static T TestScene<T>() where T : MonoBehaviour {
		GameObject g = new GameObject("Screen");
		g.AddComponent<GUITexture>();
		return g.AddComponent<T>();
	}

	static Renderer View(string name) {
		Renderer r = new GameObject(name).AddComponent<MeshRenderer>();
		r.material = new Material(new Shader());
		return r;
	}
}

// The motion-scoring scene and the Movie recording scene, laid out as the Inspector wires them.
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

	static Renderer View(string name) {
		Renderer r = new GameObject(name).AddComponent<MeshRenderer>();
		r.material = new Material(new Shader());
		return r;
	}
}

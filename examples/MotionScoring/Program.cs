// Example: the host's part for the motion-scoring scene and the Movie recording scene on the engine stand-in.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// The scenes as the Inspector wires them (the tests build them through here too).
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

class Program {
	static int Main(string[] args) {
		if (Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") == null)
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MotionScoring")).FullName);
		if (args.Length == 5 && args[0] == "score") return Score(args[1], args[2], args[3], args[4]);
		if (args.Length >= 3 && args[0] == "record") return Record(args[1], args[2], args.Length > 3 ? int.Parse(args[3]) : 2);
		Console.Error.WriteLine("usage: MotionScoring score MOVIE_FOLDER CAMERA_FOLDER RECORD SEGMENTS.json\n       MotionScoring record MOVIE_FOLDER OUT_FOLDER [KEY_FPS]");
		return 1;
	}

	// Plays the routine's movie and scores the camera folder against the record, segment by segment.
	static int Score(string movieDir, string cameraDir, string record, string segments) {
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", Path.GetFullPath(cameraDir));
		MovieTexture movie = MovieTexture.FromFolder(movieDir, MotionScenes.MovieFps);
		MotionDirectorTest t = null;
		EngineHost.RegisterScene("MotionScoring", () => {
			t = MotionScenes.Scoring(movie, TextAsset.FromFile(record), TextAsset.FromFile(segments));
			t.director.onFrameChange = d => Console.WriteLine("{0}: {1}, similarity {2}%", d.currRecFrame.name, d.currRecFrame.result, d.currRecFrame.currSimilarPercent);
		});
		EngineHost.LoadScene("MotionScoring");
		EngineHost.RunFor(movie.duration, 1f / 30);
		Console.WriteLine("total similarity {0:0.0}%", t.director.totalSimilar);
		return 0;
	}

	// Runs the Movie scene's Record job over the movie; it writes OUT_FOLDER/record.bytes.
	static int Record(string movieDir, string outDir, int keyFps) {
		MovieTexture movie = MovieTexture.FromFolder(movieDir, MotionScenes.MovieFps);
		Environment.CurrentDirectory = Directory.CreateDirectory(outDir).FullName;
		EngineHost.RegisterScene("Movie", () => MotionScenes.Recorder(movie, Movie.JobType.Record, keyFps));
		EngineHost.LoadScene("Movie");
		EngineHost.RunFor(movie.duration + 0.2f, 1f / 30);
		return File.Exists("record.bytes") ? 0 : 1;
	}
}

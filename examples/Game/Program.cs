// Example: the host's part of the game on the engine stand-in: the lobby start, motion scoring and recording, the camera and Kinect tests.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

class Program {
	static int Main(string[] args) {
		if (Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") == null)
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TorraLor")).FullName);
		if (args.Length >= 1 && args[0] == "lobby") return Lobby(args.Length > 1 ? float.Parse(args[1]) : 5);
		if (args.Length == 5 && args[0] == "score") return Score(args[1], args[2], args[3], args[4]);
		if (args.Length >= 3 && args[0] == "record") return Record(args[1], args[2], args.Length > 3 ? int.Parse(args[3]) : 2, args.Length > 4 ? args[4] : "record");
		if (args.Length >= 1 && (args[0] == "camera" || args[0] == "kinect")) return TestScene(args[0], args.Length > 1 ? float.Parse(args[1]) : 3);
		Console.Error.WriteLine("usage: Game lobby [SECONDS] < INPUT\n       Game score MOVIE_FOLDER CAMERA_FOLDER RECORD SEGMENTS.json\n       Game record MOVIE_FOLDER OUT_FOLDER [KEY_FPS [record|check|use]]\n       Game camera|kinect [SECONDS]");
		return 1;
	}

	// The game's start: "Main" and the scenes its courses lead to, some seconds of frames at real speed, then the user's
	// input, a line each (see the README), and at its end what the screen shows.
	static int Lobby(float seconds) {
		LobbyScene s = null;
		EngineHost.RegisterScene("Main", () => s = LobbyScene.Main());
		EngineHost.RegisterScene("Loading", LobbyScene.Loading);
		EngineHost.RegisterScene("Game", () => LessonScene.Game(false));
		EngineHost.RegisterScene("NewGameUI", () => new FitnessScene().NewGameUI());
		EngineHost.RegisterScene("FitnessGame", () => new FitnessScene().HandWave(null));
		EngineHost.RegisterScene("ExerciseGame", () => new FitnessScene().Level(true, null).NewGameUI());
		EngineHost.LoadScene("Main");
		Wait(seconds);
		for (string line; (line = Console.ReadLine()) != null; ) {
			string[] w = line.Trim().Split(' ', 2);
			if (w[0] == "wait" && w.Length > 1) Wait(float.Parse(w[1]));
			else if (w[0] == "show") Show(s);
			else if (w[0] == "click" && w.Length > 1) {
				if (!EngineHost.Click(w[1].Trim())) Console.WriteLine("no active object: " + w[1]);
				EngineHost.Step(1f / 30);
			} else if (w[0] == "drag" && w.Length > 1) {
				string[] d = w[1].Trim().Split(' ');
				if (!EngineHost.Drag(d[0], float.Parse(d[d.Length - 1]))) Console.WriteLine("no active slider: " + d[0]);
				EngineHost.Step(1f / 30);
			} else if (w[0].Length > 0 && char.IsLetter(w[0][0]) && Enum.TryParse(w[0], out KeyCode key)) {
				EngineHost.PressKey(key);
				EngineHost.Step(1f / 30);
			} else if (w[0].Length > 0) Console.WriteLine("unknown input: " + line);
		}
		Show(s);
		EngineHost.Quit();
		return 0;
	}

	static void Wait(float seconds) {
		for (int i = 0; i < seconds * 30; i++) {
			EngineHost.Step(1f / 30);
			Thread.Sleep(33);
		}
	}

	// What the screen shows, the pages opened and the engine's errors since the last time.
	static void Show(LobbyScene s) {
		Console.WriteLine("scene: " + EngineHost.ActiveSceneName);
		foreach (PlayMakerFSM f in UnityEngine.Object.FindObjectsOfType<PlayMakerFSM>())
			Console.WriteLine("state: " + f.ActiveStateName);
		if (s != null && s.ui != null && s.ui.gameObject.activeInHierarchy) {
			LobbyUI ui = s.ui;
			Console.WriteLine("nickname: " + ui.nickname.text + (ui.vipImg.gameObject.activeSelf ? " (VIP)" : ""));
			Console.WriteLine("statistics: " + ui.userDialog.statistics.text);
			Console.WriteLine("tabs: " + string.Join(" ", ui.tagList.items.Select(t => t == ui.tagList.activeItem ? "[" + t.text + "]" : t.text)));
			if (ui.gameListNormal.gameObject.activeInHierarchy)
				foreach (UIGameListItem t in ui.gameListNormal.items)
					Console.WriteLine("course: " + t.textLabel.text + " " + t.star.text + " " + t.gameStatus);
		}
		if (UICamera.selectedObject != null)
			Console.WriteLine("selected: " + UICamera.selectedObject.name);
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.text.Length > 0) Console.WriteLine("label " + l.name + ": " + l.text);
		foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
			if (!string.IsNullOrEmpty(t.text)) Console.WriteLine("text " + t.name + ": " + t.text);
		if (MessageBox.instance.IsShow())
			Console.WriteLine("message: " + MessageBox.instance.title + " " + MessageBox.instance.message);
		foreach (string url in EngineHost.OpenedUrls)
			Console.WriteLine("opened: " + url);
		EngineHost.OpenedUrls.Clear();
		foreach (string e in EngineHost.Errors)
			Console.WriteLine("error: " + e);
		EngineHost.Errors.Clear();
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
		EngineHost.Quit();
		return 0;
	}

	// Runs a job of the Movie scene over the movie in OUT_FOLDER: record writes OUT_FOLDER/record.bytes; check records
	// again and shows each new key beside the stored one; use scores the camera against the stored keys, key by key.
	static int Record(string movieDir, string outDir, int keyFps, string job) {
		Movie.JobType type = job == "check" ? Movie.JobType.CheckRecord : job == "use" ? Movie.JobType.UseRecord : Movie.JobType.Record;
		MovieTexture movie = MovieTexture.FromFolder(movieDir, MotionScenes.MovieFps);
		string cameras = Environment.GetEnvironmentVariable("CAMERA_FRAMES");
		if (cameras != null) Environment.SetEnvironmentVariable("CAMERA_FRAMES", string.Join(":", cameras.Split(':', StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath)));
		Environment.CurrentDirectory = Directory.CreateDirectory(outDir).FullName;
		Movie m = null;
		EngineHost.RegisterScene("Movie", () => m = MotionScenes.Recorder(movie, type, keyFps));
		EngineHost.LoadScene("Movie");
		UnityEngine.UI.Text score = GameObject.Find("Score").GetComponent<UnityEngine.UI.Text>();
		for (int i = 0; i < (movie.duration + 0.2f) * 30; i++) {
			int key = m.keyIndex;
			EngineHost.Step(1f / 30);
			if (type == Movie.JobType.CheckRecord && m.keyIndex > key) {
				Color32[] made = MotionScenes.Shown(m, "keyTexture"), stored = MotionScenes.Shown(m, "key2Texture");
				Console.WriteLine("key {0}: {1} of {2} cells differ from the record", key, made.Where((c, j) => !c.Equals(stored[j])).Count(), made.Length);
			}
			// The score line shown when a key's time ends is the best match with the key before it.
			if (type == Movie.JobType.UseRecord && m.keyIndex > key && key > 0)
				Console.WriteLine("key {0}: {1}", key - 1, score.text.Replace(" \n", "; ").Replace("\t", "").Trim());
		}
		EngineHost.Quit();
		return type != Movie.JobType.Record || File.Exists("record.bytes") ? 0 : 1;
	}

	// The camera (Test1) or Kinect (Test2) test scene for some seconds; the scripts log what they read.
	static int TestScene(string name, float seconds) {
		EngineHost.RegisterScene(name, () => { if (name == "camera") MotionScenes.TestScene<Test1>(); else MotionScenes.TestScene<Test2>(); });
		EngineHost.LoadScene(name);
		EngineHost.RunFor(seconds, 1f / 30);
		EngineHost.Quit();
		return 0;
	}
}

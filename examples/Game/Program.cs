// Example: the host's part of the game on the engine stand-in: the lobby start, motion scoring and recording.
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
		if (args.Length >= 3 && args[0] == "record") return Record(args[1], args[2], args.Length > 3 ? int.Parse(args[3]) : 2);
		Console.Error.WriteLine("usage: Game lobby [SECONDS] < INPUT\n       Game score MOVIE_FOLDER CAMERA_FOLDER RECORD SEGMENTS.json\n       Game record MOVIE_FOLDER OUT_FOLDER [KEY_FPS]");
		return 1;
	}

	// The game's start: the lobby and the scenes its courses lead to, then "Main" (LobbyEntry, then Lobby) for some
	// seconds of frames at real speed, as the server answers. Then the user's input, a line each: a key name
	// (pressed for one frame), "click NAME" (a mouse click on the active object of that name or path end),
	// "wait SECONDS" (frames at real speed) or "show"; at its end, what the screen shows.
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

	// The active scene, each flow's state, the lobby's summary while it is up, every label shown and any message box.
	static void Show(LobbyScene s) {
		Console.WriteLine("scene: " + EngineHost.ActiveSceneName);
		foreach (PlayMakerFSM f in UnityEngine.Object.FindObjectsOfType<PlayMakerFSM>())
			Console.WriteLine("state: " + f.ActiveStateName);
		if (s != null && s.ui != null && s.ui.gameObject.activeInHierarchy) {
			LobbyUI ui = s.ui;
			Console.WriteLine("nickname: " + ui.nickname.text + (ui.vipImg.gameObject.activeSelf ? " (VIP)" : ""));
			Console.WriteLine("statistics: " + ui.userDialog.statistics.text);
			Console.WriteLine("tabs: " + string.Join(" ", ui.tagList.items.Select(t => t == ui.tagList.activeItem ? "[" + t.text + "]" : t.text)));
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

	// Runs the Movie scene's Record job over the movie; it writes OUT_FOLDER/record.bytes.
	static int Record(string movieDir, string outDir, int keyFps) {
		MovieTexture movie = MovieTexture.FromFolder(movieDir, MotionScenes.MovieFps);
		Environment.CurrentDirectory = Directory.CreateDirectory(outDir).FullName;
		EngineHost.RegisterScene("Movie", () => MotionScenes.Recorder(movie, Movie.JobType.Record, keyFps));
		EngineHost.LoadScene("Movie");
		EngineHost.RunFor(movie.duration + 0.2f, 1f / 30);
		EngineHost.Quit();
		return File.Exists("record.bytes") ? 0 : 1;
	}
}

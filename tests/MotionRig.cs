// Camera frames, records and the motion scenes for the motion tests, made as a host would make them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

static class MotionRig {
	static readonly int[] arm = { 30, 42, 54, 66, 78, 66, 54, 42 };
	static string movieDir;
	static byte[] record;

	// Every test folder of a run lies in one folder, removed when the run ends.
	static readonly string runDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tl-" + Guid.NewGuid().ToString("N"))).FullName;

	static MotionRig() {
		AppDomain.CurrentDomain.ProcessExit += (s, e) => {
			try {
				Directory.Delete(runDir, true);
			} catch (IOException) {
			}
		};
	}

	public static string Temp() {
		return Directory.CreateDirectory(Path.Combine(runDir, Guid.NewGuid().ToString("N"))).FullName;
	}

	public static void Reset() {
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Temp());
		GameConfig.motionCheck = GameConfig.MotionCheck.Normal;
	}

	// n PPM frames of 160x120, dark where dark(frame, x, y).
	public static string Frames(int n, Func<int, int, int, bool> dark) {
		string dir = Temp();
		byte[] head = Encoding.ASCII.GetBytes("P6\n160 120\n255\n");
		for (int k = 0; k < n; k++) {
			byte[] f = new byte[head.Length + 160 * 120 * 3];
			head.CopyTo(f, 0);
			for (int i = 0; i < 160 * 120; i++) f[head.Length + i * 3] = f[head.Length + i * 3 + 1] = f[head.Length + i * 3 + 2] = dark(k, i % 160, i / 160) ? (byte)30 : (byte)200;
			File.WriteAllBytes(Path.Combine(dir, k.ToString("D3") + ".ppm"), f);
		}
		return dir;
	}

	// A player doing jumping jacks: arms at step k of the swing (k < 0: standing still).
	public static bool Player(int k, int x, int y) {
		int a = k < 0 ? 66 : arm[k % 8];
		return (x >= 72 && x < 88 && y >= 40 && y < 100) || (x >= 75 && x < 85 && y >= 26 && y < 38) || (x >= 40 && x < 120 && y >= a && y < a + 6);
	}

	// The routine's movie: 6 s of jumping jacks.
	public static MovieTexture Movie() {
		movieDir = movieDir ?? Frames(90, Player);
		return MovieTexture.FromFolder(movieDir, MotionScenes.MovieFps);
	}

	public static string Moving() {
		return Frames(8, Player);
	}

	public static string Still() {
		return Frames(1, (k, x, y) => Player(-1, x, y));
	}

	// Runs the Movie scene's job for the movie's length in folder dir (it reads and writes "record" there).
	public static Movie RunMovie(string dir, Movie.JobType job) {
		string was = Environment.CurrentDirectory;
		Environment.CurrentDirectory = dir;
		try {
			Movie m = null;
			MovieTexture movie = Movie();
			EngineHost.RegisterScene("Movie", () => m = MotionScenes.Recorder(movie, job, 2));
			EngineHost.LoadScene("Movie");
			EngineHost.RunFor(movie.duration + 0.2f, 1f / 30);
			return m;
		} finally {
			Environment.CurrentDirectory = was;
		}
	}

	// The routine recorded from the movie by the Movie scene, at 2 key frames a second.
	public static TextAsset Record() {
		if (record == null) {
			string dir = Temp();
			RunMovie(dir, global::Movie.JobType.Record);
			record = File.ReadAllBytes(Path.Combine(dir, "record.bytes"));
			Reset();
		}
		string f = Path.Combine(Temp(), "record.bytes");
		File.WriteAllBytes(f, record);
		return TextAsset.FromFile(f);
	}

	public const string Segments = "[{\"startTime\":0,\"endTime\":2,\"name\":\"A\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6},"
		+ "{\"startTime\":2,\"endTime\":4,\"name\":\"B\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,\"group\":2}]";

	// The motion-scoring scene over the camera folder, run for 4.6 s; events logs what the detector reports.
	public static MotionDetector Score(string camera, TextAsset rec, string segments, List<string> events) {
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", camera);
		MovieTexture movie = Movie();
		MotionDirectorTest t = null;
		EngineHost.RegisterScene("Scoring", () => t = MotionScenes.Scoring(movie, rec, new TextAsset(segments)));
		EngineHost.LoadScene("Scoring");
		MotionDetector d = t.director;
		d.onFrameChange = m => events.Add(m.currRecFrame.name + " " + m.currRecFrame.result);
		// A prompt is logged when it is shown, and its hiding while it is shown.
		bool motion = false, stop = false;
		d.onNeedMotion = (m, on) => { if (on || motion) events.Add(on ? "need motion" : "motion hidden"); motion = on; };
		d.onNeedStop = (m, on) => { if (on || stop) events.Add(on ? "need stop" : "stop hidden"); stop = on; };
		EngineHost.RunFor(4.6f, 1f / 30);
		return d;
	}
}

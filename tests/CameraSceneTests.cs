/*
 * Runs the camera scenes end to end: a recorded movie job, the camera test scene and the Kinect
 * test scene, each built through EngineHost and advanced in simulated time. Logged registers,
 * loads and runs a scene while Console.Out is redirected to a StringWriter, so the tests can
 * search what the scripts printed. Dispose runs after every test and fails it if any engine error
 * was collected, so each test also proves that its run logged no errors.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CameraSceneTests : IDisposable {
	// Nothing the scripts ran threw or logged an engine error.
	public void Dispose() {
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	/// <summary>
	/// Console.Out is restored in finally even when the scene throws, so later tests print to the
	/// console again.
	/// </summary>
	static string Logged(string scene, Action build, float seconds) {
		TextWriter was = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try {
			EngineHost.RegisterScene(scene, build);
			EngineHost.LoadScene(scene);
			EngineHost.RunFor(seconds, 1f / 30);
		} finally {
			Console.SetOut(was);
		}
		return w.ToString();
	}

	[Fact]
	public void MovieSceneRecordsChecksAndUsesARoutine() {
		MotionRig.Reset();
		string dir = MotionRig.Temp();
		MotionRig.RunMovie(dir, Movie.JobType.Record);
		NativeCamera.ImageArray rec = new NativeCamera.ImageArray(Path.Combine(dir, "record"));
		// A 40x30 frame has 1200 cells; frame 5's count() must lie between 100 and 900, so the
		// recording is neither empty nor saturated.
		Assert.Equal((2, 40, 30, 11), (rec.fps, rec.w, rec.h, rec.len));
		Assert.InRange(rec.getBitMat(5).count(), 100, 900);

		MotionRig.Reset();
		Movie check = MotionRig.RunMovie(dir, Movie.JobType.CheckRecord);
		Assert.Equal(MotionScenes.Shown(check, "keyTexture"), MotionScenes.Shown(check, "key2Texture"));

		MotionRig.Reset();
		// UseRecord compares the Moving frames with the recording, and the Score label must report
		// a similarity above 80 with two decimals.
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", MotionRig.Moving());
		MotionRig.RunMovie(dir, Movie.JobType.UseRecord);
		Match m = Regex.Match(GameObject.Find("Score").GetComponent<Text>().text, @"相似性:(\d+\.\d\d)%");
		Assert.True(m.Success && float.Parse(m.Groups[1].Value) > 80, m.Value);
	}

	[Fact]
	public void CameraTestSceneLogsSizeAndTheShakeInItsCorner() {
		MotionRig.Reset();
		// A square moving right inside the 200x200 corner (50x50 of these frames, which the camera scales 4x).
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", MotionRig.Frames(8, (k, x, y) => x >= 5 + 4 * k && x < 17 + 4 * k && y >= 15 && y < 30));
		string log = Logged("Test1", () => MotionScenes.TestScene<Test1>(), 0.45f);
		Assert.Contains("rtn=0, errStr=", log);
		Assert.Contains("Camera Size = 640 x 480", log);
		// The centre follows the square to the right, and so does the direction once the trail fades behind it.
		MatchCollection m = Regex.Matches(log, @"shake=\d+, center=\((\d+),(\d+)\), direction=\((-?\d+),(-?\d+)\)");
		// X(i, g) reads capture group g of match i: groups 1 and 2 are the centre, 3 and 4 the
		// direction.
		int X(int i, int g) => int.Parse(m[i].Groups[g].Value);
		Assert.True(m.Count > 4, log);
		// Rows 15 to 29, scaled by 4, span 60 to 119, which is why the first centre's y must fall
		// between 60 and 120; x must grow but stay inside the 200-wide corner.
		Assert.True(X(0, 1) < X(m.Count - 1, 1) && X(m.Count - 1, 1) < 200 && X(0, 2) > 60 && X(0, 2) < 120, log);
		// The last direction must point right with no vertical part.
		Assert.True(X(m.Count - 1, 3) > 0 && X(m.Count - 1, 4) == 0, log);
	}

	[Fact]
	public void KinectTestSceneLogsTheTrackedHead() {
		MotionRig.Reset();
		string f = Path.Combine(MotionRig.Temp(), "kinect.txt");
		// Of the two data lines, only the one beginning with 1 is expected as the logged head, and
		// the logged count is 1.
		File.WriteAllLines(f, new[] { "", "0 9 9 9 1", "1 0.25 0.5 2 1" });
		Environment.SetEnvironmentVariable("KINECT_FRAMES", f);
		string log = Logged("Test2", () => MotionScenes.TestScene<Test2>(), 0.2f);
		// The variable is cleared before the asserts, so a failing assert cannot leave it set for
		// later tests.
		Environment.SetEnvironmentVariable("KINECT_FRAMES", null);
		Assert.Contains("Kinect count = 1", log);
		Assert.Contains("head = 0.25x0.5x2x1, ", log);
		Assert.DoesNotContain("head = 9", log);
	}
}

/*
 * Tests motion scoring: MotionSegment's JSON form, and MotionDetector grading camera frames
 * against a recording, with both the recording and the frames made by MotionRig. Score runs the
 * detector and appends each grade event, such as A Excellent or need motion, to the given list,
 * which the tests compare in order. The detector's totalSimilar is the mean of the graded segments
 * as a percentage, and under the High motion check the same similarity earns a lower grade than
 * under Normal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MotionTests : IDisposable {
	// Nothing the scripts ran threw or logged an engine error.
	public void Dispose() {
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	[Fact]
	public void SegmentsLoadFromJsonWithDefaultsAndWriteBack() {
		MotionSegment[] s = MotionSegment.LoadFromJSON("[{\"startTime\":1.5,\"endTime\":3,\"name\":\"raise\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,"
			+ "\"lowThreshold\":2,\"tutorialVideoPath\":\"t.mp4\",\"tutorialStart\":4,\"tutorialEnd\":5,\"group\":3,\"reminding\":4},{}]");
		Assert.Equal((1.5f, 3f, "raise", 0.9f, 0.8f, 0.6f, 2f, 3, 4), (s[0].startTime, s[0].endTime, s[0].name, s[0].excellent, s[0].good, s[0].normal, s[0].lowThreshold, s[0].group, s[0].reminding));
		Assert.Equal(("", 1.05f, 1, 2, MotionSegment.Result.NoResult), (s[1].name, s[1].lowThreshold, s[1].group, s[1].reminding, s[1].result));
		MotionSegment back = new MotionSegment();
		// Encoding, decoding and loading into a new segment must give back exactly the same JSON
		// text.
		back.FromJSON((Hashtable)JSON.JsonDecode(JSON.JsonEncode(s[0].ToJSON())));
		Assert.Equal(JSON.JsonEncode(s[0].ToJSON()), JSON.JsonEncode(back.ToJSON()));
		// ToString lists start, end, name, tutorialStart and tutorialEnd: 1.5, 3, raise, 4, 5.
		Assert.Equal("[MotionSegment  1.5, 3, raise, 4, 5 ]", back.ToString());
	}

	[Fact]
	public void PlayerMovingLikeTheRecordingScoresHigherThanStandingStill() {
		MotionRig.Reset();
		TextAsset rec = MotionRig.Record();
		List<string> moving = new List<string>(), still = new List<string>();
		MotionDetector d = MotionRig.Score(MotionRig.Moving(), rec, MotionRig.Segments, moving);
		float movingScore = d.totalSimilar;
		MotionSegment a = d.segments[0], b = d.segments[1];
		// totalSimilar averages the segments; ClearGroup forgets one group; a group starts at its first segment.
		Assert.Equal((a.currSimilar + b.currSimilar) * 50, movingScore, 3);
		Assert.Equal(2f, d.GetSegmentGroupStart(b));
		// Once a's group is cleared, totalSimilar is b alone times 100, not times 50, so cleared
		// segments drop out of the mean.
		d.ClearGroup(1);
		Assert.Equal((MotionSegment.Result.NoResult, 0), (a.result, a.totalCnt));
		Assert.Equal(b.currSimilar * 100, d.totalSimilar, 3);

		MotionRig.Reset();
		d = MotionRig.Score(MotionRig.Still(), rec, MotionRig.Segments, still);
		Assert.True(movingScore > 80 && d.totalSimilar < 10, movingScore + " vs " + d.totalSimilar);
		Assert.Equal(new[] { "A Excellent", "B Excellent" }, moving);
		Assert.Equal(new[] { "A Improve", "need motion", "B Improve" }, still);
	}

	[Fact]
	public void GradesRiseWithAStricterMotionCheck() {
		MotionRig.Reset();
		TextAsset rec = MotionRig.Record();
		float s = MotionRig.Score(MotionRig.Moving(), rec, MotionRig.Segments, new List<string>()).segments[0].currSimilar;
		// A's thresholds move just under its measured similarity s (excellent s - 0.03, good s -
		// 0.1); Invariant formatting keeps a dot as the decimal point so the JSON stays valid.
		string segs = MotionRig.Segments.Replace("\"A\",\"excellent\":0.9,\"good\":0.8", FormattableString.Invariant($"\"A\",\"excellent\":{s - 0.03f},\"good\":{s - 0.1f}"));
		List<string> normal = new List<string>(), high = new List<string>();
		MotionRig.Reset();
		MotionRig.Score(MotionRig.Moving(), rec, segs, normal);
		MotionRig.Reset();
		GameConfig.motionCheck = GameConfig.MotionCheck.High;
		MotionRig.Score(MotionRig.Moving(), rec, segs, high);
		Assert.Equal("A Excellent", normal[0]);
		Assert.Equal("A Good", high[0]);
	}

	[Fact]
	public void NeedStopWhenThePlayerMovesInAStillPart() {
		MotionRig.Reset();
		// A recording of 12 blank 40x30 frames at 2 fps, with no movement anywhere.
		NativeCamera.ImageArray a = new NativeCamera.ImageArray(new NativeCamera.Size(40, 30), 2);
		for (int i = 0; i < 12; i++) a.addImage(new Texture2D(40, 30, TextureFormat.RGBA32, false));
		string f = Path.Combine(MotionRig.Temp(), "still.bytes");
		a.save(f);
		List<string> events = new List<string>();
		MotionRig.Score(MotionRig.Moving(), TextAsset.FromFile(f), MotionRig.Segments, events);
		Assert.Equal(new[] { "A Improve", "need stop", "B Improve" }, events);
		// Standing still in a still part is a full match, though such frames add no sample.
		events.Clear();
		MotionRig.Reset();
		MotionRig.Score(MotionRig.Still(), TextAsset.FromFile(f), MotionRig.Segments, events);
		Assert.Equal(new[] { "A Excellent", "B Excellent" }, events);
	}

	[Fact]
	public void PauseClosesTheCameraAndLeavingTheSceneEndsDetection() {
		MotionRig.Reset();
		MotionDetector d = MotionRig.Score(MotionRig.Moving(), MotionRig.Record(), MotionRig.Segments, new List<string>());
		// While paused, cameraMovement is expected to drop to 0, and to exceed 1 within 0.4 s of
		// resuming.
		EngineHost.ApplicationPause(true);
		EngineHost.RunFor(1.2f, 1f / 30);
		Assert.Equal(0f, d.cameraMovement);
		EngineHost.ApplicationPause(false);
		EngineHost.RunFor(0.4f, 1f / 30);
		Assert.True(d.cameraMovement > 1);
		// Loading another scene is expected, after one step, to end detection and release
		// cameraTexture.
		EngineHost.LoadScene("Empty");
		EngineHost.Step(1f / 30);
		Assert.False(d.IsDetecting());
		Assert.Null(d.cameraTexture);
	}
}

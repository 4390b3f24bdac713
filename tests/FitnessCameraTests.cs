using System;
using System.Linq;
using QUARORIOUtils;
using UnityEngine;
using Xunit;

// Issue 7's rules: the fitness camera's shake measurement and the rank table.
public class FitnessCameraTests : IDisposable {
	// Nothing the scripts ran threw or logged an engine error.
	public void Dispose() {
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	[Fact]
	public void CameraRulesDirectionMirrorSizeAndNoCamera() {
		// handcontrol's two areas for a target at x 0: the left one moves right, the right one moves left.
		Func<int, int, int, bool> hands = (k, x, y) => FitnessRig.Square(72, 1, 56)(k, x, y) || FitnessRig.Square(105, -1, 56)(k, x, y);
		Rect[] areas = { new Rect(280, 200, 80, 80), new Rect(370, 200, 80, 80) };
		foreach (bool mirror in new[] { false, true }) {
			FitnessRig.Reset();
			// The mirrored camera sees the same hands from the other side.
			FitnessRig.Sees(mirror ? (k, x, y) => hands(k, 159 - x, y) : hands);
			TortaLinManager.instance.webCamera.isMirror = mirror;
			TortaLinCamera cam = FitnessRig.Open(areas);
			EngineHost.RunFor(0.4f);
			Assert.Equal((640, 480), (cam.cameraTexture.width, cam.cameraTexture.height));
			TortaLinCamera.ShakeArea left = cam.shakeAreas[0], right = cam.shakeAreas[1];
			Assert.True(left.shake > 0 && right.shake > 0);
			Assert.True(left.direction.x > 0 && right.direction.x < 0, mirror + " " + left.direction.x + " " + right.direction.x);
			Assert.InRange(left.center.x, 280, 360);
			Assert.InRange(right.center.x, 370, 450);
			// The picture is shown mirrored: the dark hand of the left area is at the left.
			Color32[] px = cam.cameraTexture.GetPixels32();
			Assert.Contains(Enumerable.Range(280, 80), x => px[(479 - 230) * 640 + x].r < 100);
			cam.currentState = TortaLinCamera.State.NC_CLOSE;
			Assert.Equal(0, left.shake);
		}

		// Camera size 1 opens 960x720; the areas keep their 640x480 places.
		FitnessRig.Reset();
		GameConfig.camerasize = 1;
		FitnessRig.LeftHand(true);
		TortaLinCamera big = FitnessRig.Open(new Rect(110, 125, 74, 74));
		EngineHost.RunFor(0.5f);
		Assert.Equal(960, big.cameraTexture.width);
		Assert.True(big.shakeAreas[0].shake > 3);

		// No camera: the camera stays closed and calibration is skipped.
		FitnessRig.Reset();
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", "");
		TortaLinCamera none = FitnessRig.Open(new Rect(110, 125, 74, 74));
		Assert.True(TortaLinCamera.disable);
		Assert.Equal(TortaLinCamera.State.NC_CLOSE, none.currentState);
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", null);
	}

	[Fact]
	public void RankFollowsTheScoreRankingThresholds() {
		int[] scores = { 12000, 10000, 9999, 9500, 9000, 8500, 8000, 7999, 7500, 7000, 6500, 6000, 5999, 0 };
		string[] ranks = { "S", "S", "A+", "A+", "A", "A-", "B+", "B", "B", "B-", "C+", "C", "C-", "C-" };
		Assert.Equal(ranks, scores.Select(s => { FitnessGameInformation.GameResult_RankLevel r = FitnessGameInformation.GetRank(s); return r.levelName + r.plusName; }));
	}
}

// Camera frames and the fitness camera for the fitness tests, made as a host would make them.
using System;
using UnityEngine;

static class FitnessRig {
	public static string Reset() {
		EngineHost.Reset();
		string dir = MotionRig.Temp();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
		// The signed-in learner, with the head picture the lobby loaded.
		BrarezaSetting.instance._currUser = new User("tok", "learner");
		BrarezaSetting.currUser.data.headImage = new Texture2D(2, 2, TextureFormat.RGBA32, false);
		GameConfig.camerasize = 0;
		GameConfig.defaultCamera = string.Empty;
		return dir;
	}

	// The camera (CAMERA_FRAMES) shows 8 frames (MotionRig.Frames, shown at 640x480), dark where dark(frame, x, y); returns their folder.
	public static string Sees(Func<int, int, int, bool> dark) {
		string dir = MotionRig.Frames(8, dark);
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", dir);
		return dir;
	}

	// A 6x6 square (frame pixels) at x0 + dx * (frame % 8), y0.
	public static Func<int, int, int, bool> Square(int x0, int dx, int y0) {
		return (k, x, y) => x >= x0 + dx * (k % 8) && x < x0 + dx * (k % 8) + 6 && y >= y0 && y < y0 + 6;
	}

	// A hand waving inside AdjustLeft's area (110,125,74,74), or still there.
	public static string LeftHand(bool waving) {
		return Sees(Square(29, waving ? 2 : 0, 36));
	}

	// A hand waving inside AdjustRight's area (410,125,74,74).
	public static string RightHand() {
		return Sees(Square(104, 2, 36));
	}
}

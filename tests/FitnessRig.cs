// Camera frames and the fitness camera for the fitness tests, made as a host would make them.
using System;
using System.IO;
using System.Text;
using UnityEngine;

static class FitnessRig {
	public static string Temp() {
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fit-" + Guid.NewGuid().ToString("N"))).FullName;
	}

	public static string Reset() {
		EngineHost.Reset();
		string dir = Temp();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
		GameConfig.camerasize = 0;
		GameConfig.defaultCamera = string.Empty;
		return dir;
	}

	// Camera folders for CAMERA_FRAMES: n PPM frames of 160x120 (the camera shows them at 640x480), dark where dark(frame, x, y).
	public static string Frames(int n, Func<int, int, int, bool> dark) {
		string dir = Temp();
		byte[] head = Encoding.ASCII.GetBytes("P6\n160 120\n255\n");
		for (int k = 0; k < n; k++) {
			byte[] f = new byte[head.Length + 160 * 120 * 3];
			head.CopyTo(f, 0);
			for (int i = 0; i < 160 * 120; i++)
				f[head.Length + i * 3] = f[head.Length + i * 3 + 1] = f[head.Length + i * 3 + 2] = dark(k, i % 160, i / 160) ? (byte)20 : (byte)220;
			File.WriteAllBytes(Path.Combine(dir, k.ToString("D3") + ".ppm"), f);
		}
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", dir);
		return dir;
	}

	// A 6x6 square (frame pixels) at x0 + dx * (frame % 8), y0.
	public static Func<int, int, int, bool> Square(int x0, int dx, int y0) {
		return (k, x, y) => x >= x0 + dx * (k % 8) && x < x0 + dx * (k % 8) + 6 && y >= y0 && y < y0 + 6;
	}

	// A hand waving inside AdjustLeft's area (110,125,74,74), or still there.
	public static string LeftHand(bool waving) {
		return Frames(8, Square(29, waving ? 2 : 0, 36));
	}

	// A hand waving inside AdjustRight's area (410,125,74,74).
	public static string RightHand() {
		return Frames(8, Square(104, 2, 36));
	}

	// The fitness camera with one shake area, opened as AdjustLeft opens it.
	public static TortaLinCamera Open(params Rect[] areas) {
		TortaLinCamera cam = TortaLinManager.instance.webCamera;
		cam.shakeAreas.Clear();
		foreach (Rect r in areas)
			cam.shakeAreas.Add(new TortaLinCamera.ShakeArea { position = r, useCenter = true, useDirection = true });
		cam.useFrontCamera = true;
		cam.currentState = TortaLinCamera.State.NC_OPEN;
		return cam;
	}
}

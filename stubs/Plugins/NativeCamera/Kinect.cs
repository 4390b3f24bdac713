// Stand-in for the maker's native camera plug-in (NativeCamera.Kinect): a depth sensor fed from the text file in KINECT_FRAMES.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace NativeCamera {
	public enum KinectSize { KS_640X480 }

	public enum KinectTrack { KT_NOT_TRACKED, KT_TRACKED }

	public enum KinectSkeleton { KS_HEAD }

	public struct Vec4 {
		public float x, y, z, w;
	}

	public struct KinectPlayer {
		public KinectTrack state;
		public Joint[] skeletons;

		public struct Joint {
			public Vec4 skeleton;
		}
	}

	// KINECT_FRAMES: one line per frame at 30 fps on Time.time, looping; an empty line has no player, otherwise
	// "state x y z w" with state 0 (not tracked) or 1 (tracked), then x y z w of each joint in KinectSkeleton order.
	// The file holds no picture: update clears the texture.
	public static class Kinect {
		const float Fps = 30;
		static string[] lines;
		static float openTime;
		static int frame;

		static string file { get { return Environment.GetEnvironmentVariable("KINECT_FRAMES"); } }

		public static int count { get { return !string.IsNullOrEmpty(file) && File.Exists(file) ? 1 : 0; } }

		public static int open(int index, KinectSize size, bool playerByAlpha) {
			if (index >= count) return 1;
			lines = File.ReadAllLines(file);
			if (lines.Length == 0) lines = null;
			openTime = Time.time;
			frame = 0;
			return lines == null ? 2 : 0;
		}

		public static void update(Texture2D target) {
			if (lines == null) return;
			frame = (int)((Time.time - openTime) * Fps) % lines.Length;
			target.SetPixels32(new Color32[target.width * target.height]);
			target.Apply();
		}

		public static int getPlayer(out KinectPlayer player) {
			player = new KinectPlayer();
			string[] t = lines == null ? new string[0] : lines[frame].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (t.Length == 0) return 0;
			player.state = t[0] == "1" ? KinectTrack.KT_TRACKED : KinectTrack.KT_NOT_TRACKED;
			player.skeletons = new KinectPlayer.Joint[(t.Length - 1) / 4];
			float at(int i) {
				return float.Parse(t[i], CultureInfo.InvariantCulture);
			}
			for (int j = 0, i = 1; j < player.skeletons.Length; j++, i += 4) player.skeletons[j].skeleton = new Vec4 { x = at(i), y = at(i + 1), z = at(i + 2), w = at(i + 3) };
			return 1;
		}

		public static void close() {
			lines = null;
		}
	}
}

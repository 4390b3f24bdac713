// Stand-in for the Unity engine's value types and maths (Vector2, Vector3, Rect, Color, Mathf, Random).
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	// Components are not clamped (scripts pass 255f).
	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }

		public static Color Lerp(Color a, Color b, float t) {
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	/// <summary>
	/// Only the members below exist here, so Unity calls like Mathf.Max or the float overload of
	/// Min do not compile against this stub.
	/// </summary>
	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 360f / (PI * 2);

		public static float Abs(float f) {
			return Math.Abs(f);
		}
		public static int CeilToInt(float f) {
			return (int)Math.Ceiling(f);
		}
		public static int FloorToInt(float f) {
			return (int)Math.Floor(f);
		}
		public static int Clamp(int value, int min, int max) {
			return value < min ? min : value > max ? max : value;
		}
		public static float Clamp01(float value) {
			return value < 0 ? 0 : value > 1 ? 1 : value;
		}
		public static int Min(int a, int b) {
			return a < b ? a : b;
		}
		public static float Sin(float f) {
			return (float)Math.Sin(f);
		}
		public static float Cos(float f) {
			return (float)Math.Cos(f);
		}
	}

	public static class Random {
		static System.Random rng = new System.Random();

		// The maximum is excluded.
		public static int Range(int minInclusive, int maxExclusive) {
			return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
		}
	}
}

// Stand-in for the Unity engine (UnityEngine.Color32): four bytes, made from a Color by clamping to 0..1 and rounding.
using System;

namespace UnityEngine {
	public struct Color32 {
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color32(Color c) {
			return new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
		}

		static byte Byte(float v) {
			return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
		}
	}
}

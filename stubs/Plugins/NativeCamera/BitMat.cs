// Stand-in for the maker's native camera plug-in (NativeCamera.BitMat, NativeCamera.Border): a bit matrix and its bounding box, worked by ActiveCamera.math.
using System;
using UnityEngine;
using ActiveCamera;

namespace NativeCamera {
	// One byte per bit (0 or 255) so ActiveCamera.math works on it; rows run top to bottom (textures run bottom-up).
	public class BitMat {
		internal static readonly math m = new math();
		internal int w, h;
		internal byte[] d;

		public BitMat(Size size) {
			w = size.w;
			h = size.h;
			d = new byte[w * h];
		}

		public int count() {
			return m.count(d, w, new ActiveCamera.Point(0, 0), new ActiveCamera.Size(w, h));
		}

		public Border border() {
			return new Border(this);
		}

		public BitMat copy(BitMat src) {
			m.operateY(d, src.d, math.MathOperation.None);
			return this;
		}

		public BitMat and(BitMat other) {
			m.operateY(d, other.d, math.MathOperation.And);
			return this;
		}

		public BitMat or(BitMat other) {
			m.operateY(d, other.d, math.MathOperation.Or);
			return this;
		}

		public BitMat xor(BitMat other) {
			m.operateY(d, other.d, math.MathOperation.Xor);
			return this;
		}

		public BitMat inv() {
			m.operateYScalar(d, 0xff, 0, math.MathOperation.XorParam1);
			return this;
		}

		public void writeTexture(Texture2D target) {
			write(d, target);
		}

		// Brightness values (rows from the top) into a texture of their size.
		internal static void write(byte[] y, Texture2D target) {
			Color32[] px = new Color32[y.Length];
			m.yToColor32(px, y, target.width, target.height, ConvertDirection.UpDown);
			target.SetPixels32(px);
			target.Apply();
		}

		// A bit is set where the texture's brightness is above n.
		public void loadTexture(Texture2D src, int n) {
			m.color32ToY(d, src.GetPixels32(), w, h, ConvertDirection.UpDown);
			m.operateYScalar(d, (byte)Math.Clamp(n, 0, 255), 0, math.MathOperation.LeParam1ToParam2);
			m.operateYScalar(d, 0, 0xff, math.MathOperation.GtParam1ToParam2);
		}

		public void free() {
			d = null;
		}

		internal byte[] pack() {
			byte[] p = new byte[(w * h + 7) / 8];
			for (int i = 0; i < d.Length; i++) if (d[i] != 0) p[i >> 3] |= (byte)(1 << (i & 7));
			return p;
		}

		internal static BitMat unpack(Size size, byte[] p) {
			BitMat b = new BitMat(size);
			for (int i = 0; i < b.d.Length; i++) if ((p[i >> 3] >> (i & 7) & 1) != 0) b.d[i] = 0xff;
			return b;
		}
	}

	// Bounding box of the set bits, in cells, top row 0.
	public struct Border {
		public int top, left, right, bottom;
		bool valid;

		internal Border(BitMat b) {
			top = left = int.MaxValue;
			right = bottom = -1;
			for (int y = 0; y < b.h; y++) {
				for (int x = 0; x < b.w; x++) {
					if (b.d[y * b.w + x] == 0) continue;
					top = Math.Min(top, y);
					bottom = y;
					left = Math.Min(left, x);
					right = Math.Max(right, x);
				}
			}
			valid = bottom >= 0;
			if (!valid) top = left = 0;
		}

		public bool isValid() {
			return valid;
		}

		// Outlines the box in a texture of the matrix's size.
		public void draw(Texture2D target, Color color) {
			if (!valid) return;
			int tw = target.width, th = target.height;
			Color32[] px = target.GetPixels32();
			Color32 c = color;
			for (int y = top; y <= bottom; y++) {
				for (int x = left; x <= right; x++) {
					if ((y == top || y == bottom || x == left || x == right) && x < tw && y < th) px[(th - 1 - y) * tw + x] = c;
				}
			}
			target.SetPixels32(px);
			target.Apply();
		}

		public static Border absDiff(Border a, Border b) {
			Border r = new Border();
			r.top = Math.Abs(a.top - b.top);
			r.left = Math.Abs(a.left - b.left);
			r.right = Math.Abs(a.right - b.right);
			r.bottom = Math.Abs(a.bottom - b.bottom);
			r.valid = a.valid && b.valid;
			return r;
		}

		public static int absDiffWidth(Border a, Border b) {
			return Math.Abs((a.right - a.left) - (b.right - b.left));
		}
	}
}

// Stand-in for the maker's native camera plug-in (NativeCamera.Camera): a camera fed from image folders or a texture, its motion image made by ActiveCamera.math.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using ActiveCamera;

namespace NativeCamera {
	// Camera index i reads the i-th folder of CAMERA_FRAMES (PNG or PPM, name order, looping) at Fps on Time.time.
	// Images are kept as brightness, rows from the top; the motion image is a fading difference of successive frames.
	public static class Camera {
		const float Fps = 15;
		const int DiffThreshold = 24;
		static readonly math m = new math();
		static bool opened;
		static string[] files;
		static Texture2D[] loaded;	// the folder's frames at the opened size, loaded when first due
		static byte[][] ys;			// and their brightness at the inner size
		static Texture source;
		static Size opSize, inner;
		static float openTime;
		static int shown = -1, processed = -1;
		static byte[] prev, diff;
		static int lastError;
		static string lastMessage = string.Empty;
		static RenderTexture grabRt;
		static Texture2D grabTex;

		public static int count { get { return WebCamTexture.devices.Length; } }

		public static Size size { get { return opSize; } }

		// The size the motion is measured at; it stays over close and open (the opened size until set).
		public static Size innersize {
			set {
				inner = value;
				prev = diff = null;
				if (ys != null) ys = new byte[ys.Length][];
			}
		}

		public static int open(int index, Size size, bool flag) {
			close();
			WebCamDevice[] devs = WebCamTexture.devices;
			if (index < 0 || index >= devs.Length) return fail(1, "no camera " + index + " (CAMERA_FRAMES names " + devs.Length + " folders)");
			string dir = devs[index].name;
			if (!Directory.Exists(dir)) return fail(2, "no folder " + dir);
			files = Directory.GetFiles(dir).Where(f => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".ppm", StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
			if (files.Length == 0) return fail(3, "no PNG or PPM frames in " + dir);
			loaded = new Texture2D[files.Length];
			ys = new byte[files.Length][];
			start(size);
			return 0;
		}

		public static void openWebcamTexture(Texture source, Size size) {
			close();
			Camera.source = source;
			start(size);
		}

		public static void close() {
			opened = false;
			files = null;
			loaded = null;
			ys = null;
			source = null;
			prev = diff = null;
		}

		public static void closeWebcamTexture() {
			close();
		}

		public static int getLastError(out string message) {
			message = lastMessage;
			return lastError;
		}

		public static bool newFrame { get { return opened && frameNow() != shown; } }

		public static void update(Texture2D target) {
			if (!opened) return;
			shown = frameNow();
			Texture f = frame(shown);
			target.SetPixels32(f.width == target.width && f.height == target.height && f is Texture2D t ? t.GetPixels32() : grab(f, target.width, target.height));
			target.Apply();
		}

		// Takes the frame due now into the motion image (once per frame).
		public static void processShakeData() {
			if (!opened || frameNow() == processed) return;
			processed = frameNow();
			feed(brightness(processed));
		}

		// Takes the texture's current picture into the motion image now.
		public static void setShakeTexture(Texture source) {
			Camera.source = source;
			files = null;
			feed(brightness(0));
		}

		// The marks of the last level + 1 frames, blurred by `blur`, scaled to the target, `thick` times stronger.
		public static void updateShadow(Texture2D target, int thick, int blur, int level) {
			int tw = target.width, th = target.height;
			byte[] o = new byte[tw * th];
			if (diff != null) {
				byte[] s = (byte[])diff.Clone(), t = new byte[s.Length];
				m.operateYScalar(s, (byte)(255 >> Math.Clamp(level, 0, 8)), 0, math.MathOperation.LtParam1ToParam2);
				if (blur > 0) {
					m.boxblurY(t, s, inner.w, inner.h, blur, math.MathOperation.Direction_X);
					m.boxblurY(s, t, inner.w, inner.h, blur, math.MathOperation.Direction_Y);
				}
				m.downscaleY(o, s, tw, th, inner.w, inner.h);
				if (thick > 1) m.operateYScalar(o, (byte)Math.Min(thick, 255), 0, math.MathOperation.MultiParam1);
			}
			BitMat.write(o, target);
		}

		// Motion in an area (camera pixels) of the frame due now: the number of moved pixels at the inner
		// size, their centre (camera pixels) and the direction the motion goes (gradient of the fading trail).
		public static int shake(Point areaPos, Size areaSize, out Point center, out Point direction) {
			processShakeData();
			center = new Point(areaPos.x + areaSize.w / 2, areaPos.y + areaSize.h / 2);
			direction = new Point(0, 0);
			if (diff == null) return 0;
			int x0 = Math.Clamp(areaPos.x * inner.w / opSize.w, 0, inner.w), y0 = Math.Clamp(areaPos.y * inner.h / opSize.h, 0, inner.h);
			int x1 = Math.Clamp((areaPos.x + areaSize.w) * inner.w / opSize.w, x0, inner.w), y1 = Math.Clamp((areaPos.y + areaSize.h) * inner.h / opSize.h, y0, inner.h);
			ActiveCamera.Point p = new ActiveCamera.Point(x0, y0);
			ActiveCamera.Size s = new ActiveCamera.Size(x1 - x0, y1 - y0);
			if (s.w < 5 || s.h < 3) return 0;
			ActiveCamera.Point c;
			int n = m.countWithCenter(diff, inner.w, p, s, out c);
			if (n > 0) center = new Point(c.x * opSize.w / inner.w, c.y * opSize.h / inner.h);
			ActiveCamera.Point d = m.calcDirection(diff, inner.w, p, s);
			direction = new Point(d.x, d.y);
			return n;
		}

		// Draws the bits (as ImageArray.getImage gives them) into the texture behind the handle.
		public static void arrayBit1ToTexture(IntPtr nativeTexture, Size size, IntPtr bits) {
			byte[] p = new byte[(size.w * size.h + 7) / 8];
			Marshal.Copy(bits, p, 0, p.Length);
			BitMat.unpack(size, p).writeTexture((Texture2D)Texture.FromNativePtr(nativeTexture));
		}

		static int fail(int code, string message) {
			lastError = code;
			lastMessage = message;
			return code;
		}

		static void start(Size size) {
			opened = true;
			opSize = size;
			if (inner.w == 0) inner = size;
			openTime = Time.time;
			shown = processed = -1;
			fail(0, string.Empty);
		}

		static int frameNow() {
			return (int)((Time.time - openTime) * Fps);
		}

		static Texture frame(int n) {
			if (files == null) return source;
			int i = n % files.Length;
			if (loaded[i] == null) {
				loaded[i] = new Texture2D(opSize.w, opSize.h, TextureFormat.RGBA32, false);
				loaded[i].SetPixels32(grab(Texture2D.LoadFromFile(files[i]), opSize.w, opSize.h));
			}
			return loaded[i];
		}

		// Brightness at the inner size, rows from the top.
		static byte[] brightness(int n) {
			if (files != null && ys[n % files.Length] != null) return ys[n % files.Length];
			byte[] full = new byte[opSize.w * opSize.h], y = new byte[inner.w * inner.h];
			m.color32ToY(full, files == null ? grab(source, opSize.w, opSize.h) : ((Texture2D)frame(n)).GetPixels32(), opSize.w, opSize.h, ConvertDirection.UpDown);
			if (inner.w <= opSize.w && inner.h <= opSize.h) m.downscaleY(y, full, inner.w, inner.h, opSize.w, opSize.h);
			else m.upscaleY(y, full, inner.w, inner.h, opSize.w, opSize.h);
			if (files != null) ys[n % files.Length] = y;
			return y;
		}

		// The picture of a texture at w x h, as the engine copies it (Graphics.Blit).
		static Color32[] grab(Texture src, int w, int h) {
			if (grabRt == null || grabRt.width != w || grabRt.height != h) {
				grabRt = new RenderTexture(w, h, 0);
				grabTex = new Texture2D(w, h, TextureFormat.RGBA32, false);
			}
			RenderTexture was = RenderTexture.active;
			Graphics.Blit(src, grabRt);
			RenderTexture.active = grabRt;
			grabTex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
			RenderTexture.active = was;
			return grabTex.GetPixels32();
		}

		// Moved pixels become 255, older marks halve.
		static void feed(byte[] y) {
			if (prev == null) diff = new byte[y.Length];
			else m.absDiff(diff, y, prev, DiffThreshold);
			prev = y;
		}
	}
}

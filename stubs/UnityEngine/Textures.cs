// Stand-in for the Unity engine (textures): Color32 pixels in memory, row 0 at the bottom as in Unity; PNG/PPM through ImageSharp.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine {
	public class Texture : Object {
		internal int w, h;
		internal Color32[] pixels;
		GCHandle handle;

		public int width { get { return w; } }
		public int height { get { return h; } }

		// Stands in for the GPU handle: a weak GCHandle to this texture, the same for its whole life.
		public IntPtr GetNativeTexturePtr() {
			if (!handle.IsAllocated) handle = GCHandle.Alloc(this, GCHandleType.Weak);
			return GCHandle.ToIntPtr(handle);
		}

		// Not Unity: turns GetNativeTexturePtr's handle back into the texture (for the native plug-in stand-ins).
		public static Texture FromNativePtr(IntPtr ptr) {
			return (Texture)GCHandle.FromIntPtr(ptr).Target;
		}

		// The pixels shown now and their size (a movie shows its current frame).
		internal virtual Color32[] Current(out int cw, out int ch) {
			cw = w;
			ch = h;
			return pixels;
		}
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture {
		TextureFormat format;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) {}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) {
			this.format = format;
			Resize(width, height);
		}

		public Color32[] GetPixels32() {
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] colors) {
			Array.Copy(colors, pixels, pixels.Length);
		}

		// Reallocates; the old pixels are gone, as in Unity.
		public bool Resize(int width, int height) {
			w = width;
			h = height;
			pixels = new Color32[width * height];
			return true;
		}

		public void Apply() {}

		// Copies from RenderTexture.active; with none active it reads the screen, which nothing draws: black.
		public void ReadPixels(Rect source, int destX, int destY) {
			RenderTexture rt = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
			for (int j = 0; j < sh; j++) {
				int y = destY + j, ry = sy + j;
				if (y < 0 || y >= h) continue;
				for (int i = 0; i < sw; i++) {
					int x = destX + i, rx = sx + i;
					if (x < 0 || x >= w) continue;
					if (rt == null) pixels[y * w + x] = new Color32(0, 0, 0, 255);
					else if (rx >= 0 && rx < rt.w && ry >= 0 && ry < rt.h) pixels[y * w + x] = rt.pixels[ry * rt.w + rx];
				}
			}
		}

		public byte[] EncodeToPNG() {
			bool rgb = format == TextureFormat.RGB24;
			using (Image<Rgba32> img = new Image<Rgba32>(w, h)) {
				for (int y = 0; y < h; y++) {
					for (int x = 0; x < w; x++) {
						Color32 c = pixels[(h - 1 - y) * w + x];
						img[x, y] = new Rgba32(c.r, c.g, c.b, rgb ? (byte)255 : c.a);
					}
				}
				MemoryStream ms = new MemoryStream();
				img.SaveAsPng(ms, new PngEncoder { ColorType = rgb ? PngColorType.Rgb : PngColorType.RgbWithAlpha });
				return ms.ToArray();
			}
		}

		// Decodes PNG or JPG data (any format ImageSharp reads) into this texture at the image's size; false when it cannot.
		public bool LoadImage(byte[] data) {
			try {
				using (Image<Rgba32> img = Image.Load<Rgba32>(data)) {
					Texture2D t = FromFrame(img.Frames.RootFrame);
					w = t.w;
					h = t.h;
					pixels = t.pixels;
				}
				return true;
			} catch (ImageFormatException) {
				return false;
			}
		}

		// Not Unity: loads a PNG or PPM file (any format ImageSharp reads) as an RGBA32 texture.
		public static Texture2D LoadFromFile(string path) {
			using (Image<Rgba32> img = Image.Load<Rgba32>(path)) {
				Texture2D t = FromFrame(img.Frames.RootFrame);
				t.name = Path.GetFileNameWithoutExtension(path);
				return t;
			}
		}

		// Not Unity: an RGBA32 texture of an ImageSharp frame (for the plug-in stand-ins that decode images too).
		public static Texture2D FromFrame(ImageFrame<Rgba32> f) {
			Texture2D t = new Texture2D(f.Width, f.Height, TextureFormat.RGBA32, false);
			for (int y = 0; y < t.h; y++) {
				for (int x = 0; x < t.w; x++) {
					Rgba32 c = f[x, t.h - 1 - y];
					t.pixels[y * t.w + x] = new Color32(c.R, c.G, c.B, c.A);
				}
			}
			return t;
		}
	}

	public enum RenderTextureFormat { ARGB32 = 0 }

	public class RenderTexture : Texture {
		bool created;

		public static RenderTexture active { get; set; }

		public int depth { get; private set; }
		public RenderTextureFormat format { get; private set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) {}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
			w = width;
			h = height;
			this.depth = depth;
			this.format = format;
			pixels = new Color32[width * height];
		}

		public bool Create() {
			created = true;
			return true;
		}

		public bool IsCreated() {
			return created;
		}

		// Only a hint to the GPU in Unity; the pixels stay.
		public void DiscardContents() {}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) {
			RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
			rt.Create();
			return rt;
		}

		public static void ReleaseTemporary(RenderTexture temp) {
			Destroy(temp);
		}
	}

	// Made by the host from a folder of frame images; the frame shown follows play time on Time.time.
	public class MovieTexture : Texture {
		Texture2D[] frames;
		float fps, start;
		bool playing;

		public bool loop { get; set; }
		public float duration { get { return frames.Length / fps; } }
		public AudioClip audioClip { get; private set; }

		// Not Unity: the movie is the PNG/PPM images in the folder, in name order, shown at fps.
		public static MovieTexture FromFolder(string folder, float fps) {
			string[] files = Directory.GetFiles(folder)
				.Where(f => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".ppm", StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
			if (files.Length == 0) throw new FileNotFoundException("no PNG or PPM frames in " + folder);
			MovieTexture m = new MovieTexture();
			m.name = Path.GetFileName(folder.TrimEnd('/'));
			m.fps = fps;
			m.frames = files.Select(Texture2D.LoadFromFile).ToArray();
			m.w = m.frames[0].w;
			m.h = m.frames[0].h;
			m.audioClip = new AudioClip();
			return m;
		}

		// Play while playing goes on; after Stop it starts again from the first frame.
		public void Play() {
			if (playing) return;
			playing = true;
			start = Time.time;
		}

		public void Stop() {
			playing = false;
		}

		internal override Color32[] Current(out int cw, out int ch) {
			int i = playing ? (int)((Time.time - start) * fps) : 0;
			i = loop ? i % frames.Length : Math.Min(i, frames.Length - 1);
			Texture2D f = frames[i];
			cw = f.w;
			ch = f.h;
			return f.pixels;
		}
	}

	public class WebCamTexture : Texture {
		// One device per folder in CAMERA_FRAMES (':'-separated); the name is the folder path.
		public static WebCamDevice[] devices {
			get {
				string v = Environment.GetEnvironmentVariable("CAMERA_FRAMES");
				if (string.IsNullOrEmpty(v)) return new WebCamDevice[0];
				return v.Split(':', StringSplitOptions.RemoveEmptyEntries).Select(f => new WebCamDevice(f)).ToArray();
			}
		}
	}

	public struct WebCamDevice {
		public string name { get; }

		internal WebCamDevice(string name) {
			this.name = name;
		}
	}
}

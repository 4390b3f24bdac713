// Stand-in for the Unity engine (materials, renderers, cameras, blits): no renderer; blits and clears work on pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	// No shader files exist here: every name is found (TortaLinCamera's "Unlit/Texture").
	public class Shader : Object {
		public static Shader Find(string name) {
			return new Shader { name = name };
		}
	}

	public class Material : Object {
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; }
		public Vector2 mainTextureOffset { get; set; }

		public Material(Shader shader) {
			this.shader = shader;
			mainTextureScale = new Vector2(1, 1);
		}

		// The per-renderer copy Renderer.material makes.
		internal Material Clone() {
			Material m = new Material(shader);
			m.name = name + " (Instance)";
			m.mainTexture = mainTexture;
			m.mainTextureScale = mainTextureScale;
			m.mainTextureOffset = mainTextureOffset;
			m.colors = new Dictionary<string, Color>(colors);
			m.textures = new Dictionary<int, Texture>(textures);
			return m;
		}

		// "_Color"; white until set, as the shaders' default.
		public Color color {
			get { Color c; return colors.TryGetValue("_Color", out c) ? c : new Color(1, 1, 1, 1); }
			set { colors["_Color"] = value; }
		}

		public void SetColor(string name, Color value) {
			colors[name] = value;
		}

		public void SetTexture(int nameID, Texture value) {
			textures[nameID] = value;
		}
	}

	public class Renderer : Component {
		Material shared;
		bool instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial { get { return shared; } }

		// The first read clones the shared material for this renderer (Unity's instancing); the copy becomes the shared one.
		public Material material {
			get {
				if (!instanced && shared != null) {
					shared = shared.Clone();
					instanced = true;
				}
				return shared;
			}
			set {
				shared = value;
				instanced = false;
			}
		}
	}

	public class MeshRenderer : Renderer {}

	public class Camera : Behaviour {
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		// The scene is not drawn: rendering clears the target to black.
		public void Render() {
			if (targetTexture != null) Array.Fill(targetTexture.pixels, new Color32(0, 0, 0, 255));
		}
	}

	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest) {
			Blit(source, dest, null);
		}

		// Nearest-neighbour copy; a material with "_TintColor" set adds source * tint into dest instead.
		public static void Blit(Texture source, RenderTexture dest, Material mat) {
			int sw, sh;
			Color32[] src = source.Current(out sw, out sh);
			Color tint = new Color(0, 0, 0, 0);
			bool add = mat != null && mat.colors.TryGetValue("_TintColor", out tint);
			Color32[] dst = dest.pixels;
			for (int y = 0; y < dest.h; y++) {
				int row = y * sh / dest.h * sw;
				for (int x = 0; x < dest.w; x++) {
					Color32 s = src[row + x * sw / dest.w];
					if (add) {
						Color32 d = dst[y * dest.w + x];
						s = new Color32(Add(d.r, s.r, tint.r), Add(d.g, s.g, tint.g), Add(d.b, s.b, tint.b), Add(d.a, s.a, tint.a));
					}
					dst[y * dest.w + x] = s;
				}
			}
			RenderTexture.active = dest;
		}

		static byte Add(byte d, byte s, float t) {
			return (byte)Math.Clamp(Math.Round(d + s * t), 0, 255);
		}

		public static void SetRenderTarget(RenderTexture rt) {
			RenderTexture.active = rt;
		}
	}

	public static class GL {
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) {
			if (clearColor && RenderTexture.active != null) Array.Fill(RenderTexture.active.pixels, (Color32)backgroundColor);
		}
	}
}

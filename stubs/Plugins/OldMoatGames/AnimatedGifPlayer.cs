// Stand-in for the Animated GIF player (OldMoatGames.AnimatedGifPlayer): Init reads the GIF FileName in the
// chosen folder with ImageSharp into one texture per frame (OnLoadError when it cannot); with AutoPlay the
// shown frame (GifTexture) follows each frame's delay on engine time.
using System;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace OldMoatGames {
	public enum GifPath {
		PersistentDataPath
	}

	public class AnimatedGifPlayer : MonoBehaviour {
		public delegate void OnLoadErrorAction();

		public event OnLoadErrorAction OnLoadError;

		public string FileName;
		public GifPath Path;
		public bool AutoPlay;

		Texture2D[] frames;
		float[] delays;
		int current;
		float shownFor;

		// The frame shown now (null until a GIF is loaded).
		public Texture2D GifTexture {
			get { return frames != null ? frames[current] : null; }
		}

		public void Init() {
			frames = null;
			current = 0;
			shownFor = 0;
			try {
				using (Image<Rgba32> gif = Image.Load<Rgba32>(Application.persistentDataPath + "/" + FileName)) {
					int n = gif.Frames.Count, w = gif.Width, h = gif.Height;
					Texture2D[] textures = new Texture2D[n];
					delays = new float[n];
					for (int i = 0; i < n; i++) {
						ImageFrame<Rgba32> f = gif.Frames[i];
						Color32[] px = new Color32[w * h];
						// the texture's rows run bottom up
						for (int y = 0; y < h; y++)
							for (int x = 0; x < w; x++) {
								Rgba32 p = f[x, h - 1 - y];
								px[y * w + x] = new Color32(p.R, p.G, p.B, p.A);
							}
						textures[i] = new Texture2D(w, h, TextureFormat.RGBA32, false);
						textures[i].SetPixels32(px);
						textures[i].Apply();
						int delay = f.Metadata.GetGifMetadata().FrameDelay;
						delays[i] = delay > 0 ? delay / 100f : 0.1f;
					}
					frames = textures;
				}
			} catch (Exception e) {
				Debug.Log("GIF not loaded: " + e.Message);
				if (OnLoadError != null) OnLoadError();
			}
		}

		void Update() {
			if (!AutoPlay || frames == null || frames.Length < 2) return;
			shownFor += Time.deltaTime;
			while (shownFor >= delays[current]) {
				shownFor -= delays[current];
				current = (current + 1) % frames.Length;
			}
		}
	}
}

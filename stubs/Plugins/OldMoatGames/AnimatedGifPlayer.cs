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
					int n = gif.Frames.Count;
					Texture2D[] textures = new Texture2D[n];
					delays = new float[n];
					for (int i = 0; i < n; i++) {
						textures[i] = Texture2D.FromFrame(gif.Frames[i]);
						int delay = gif.Frames[i].Metadata.GetGifMetadata().FrameDelay;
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

using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;
using Xunit;

// A rule the lesson and fitness jobs rest on: the GIF Record writes from its camera (the sessions only see that it exists).
public class LessonRuleTests : IDisposable {
	// Nothing the scripts ran threw or logged an engine error.
	public void Dispose() {
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	static void Reset() {
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", MotionRig.Temp());
	}

	static Texture2D Solid(int w, int h, Color32 c) {
		Texture2D t = new Texture2D(w, h, TextureFormat.RGBA32, false);
		Color32[] px = new Color32[w * h];
		Array.Fill(px, c);
		t.SetPixels32(px);
		return t;
	}

	[Fact]
	public void RecordWritesWhatItsCameraRendersAsAGif() {
		Reset();
		GameObject g = new GameObject("GifCamera");
		Camera cam = g.AddComponent<Camera>();
		cam.targetTexture = new RenderTexture(64, 48, 16);
		Record rec = g.AddComponent<Record>();
		rec.enabled = false;
		Graphics.Blit(Solid(64, 48, new Color32(255, 0, 0, 255)), cam.targetTexture);
		rec.Start();
		EngineHost.RunFor(1.5f, 0.05f);
		Assert.False(File.Exists(Application.persistentDataPath + "/GifCapture.gif"));
		Graphics.Blit(Solid(64, 48, new Color32(0, 0, 255, 255)), cam.targetTexture);
		EngineHost.RunFor(2f, 0.05f);

		using (SixLabors.ImageSharp.Image<Rgba32> gif = SixLabors.ImageSharp.Image.Load<Rgba32>(Application.persistentDataPath + "/GifCapture.gif")) {
			Assert.Equal((64, 48, 30), (gif.Width, gif.Height, gif.Frames.Count));
			Assert.Equal(new Rgba32(255, 0, 0, 255), gif.Frames[0][10, 10]);
			Assert.Equal(new Rgba32(0, 0, 255, 255), gif.Frames[29][10, 10]);
			Assert.Equal(10, gif.Frames[1].Metadata.GetGifMetadata().FrameDelay);
		}
	}
}

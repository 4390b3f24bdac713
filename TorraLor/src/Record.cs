using System;
using System.Collections;
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

// The GIF recorder on a camera: Start takes 3 s of frames from what the camera renders into (its
// targetTexture; the screen when it has none), 10 a second, at most 320 pixels wide, and writes them
// to persistentDataPath/GifCapture.gif. Unity also sends Start when the component first
// runs, so a scene that should record only when asked keeps the component disabled; a second Start
// begins the recording again.
public class Record : MonoBehaviour
{
	const int Frames = 30, Fps = 10, Width = 320;

	public void Start()
	{
		StopAllCoroutines();
		StartCoroutine(DoRecord());
	}

	IEnumerator DoRecord()
	{
		Camera cam = GetComponent<Camera>();
		List<Image<Rgba32>> frames = new List<Image<Rgba32>>();
		for (int i = 0; i < Frames; i++)
		{
			yield return new WaitForEndOfFrame();
			frames.Add(Grab(cam != null ? cam.targetTexture : null));
			if (i < Frames - 1) yield return new WaitForSeconds(1f / Fps);
		}
		Write(frames, Application.persistentDataPath + "/GifCapture.gif");
	}

	// Reads the source's pixels and scales them (nearest pixel) to the GIF size, top row first.
	Image<Rgba32> Grab(RenderTexture source)
	{
		int sw = source != null ? source.width : Screen.width;
		int sh = source != null ? source.height : Screen.height;
		RenderTexture old = RenderTexture.active;
		RenderTexture.active = source;
		Texture2D tex = new Texture2D(sw, sh, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, sw, sh), 0, 0);
		RenderTexture.active = old;
		Color32[] px = tex.GetPixels32();
		Destroy(tex);
		int w = Math.Min(Width, sw), h = Math.Max(1, sh * w / sw);
		Image<Rgba32> img = new Image<Rgba32>(w, h);
		for (int y = 0; y < h; y++)
		{
			int row = (sh - 1 - y * sh / h) * sw;
			for (int x = 0; x < w; x++)
			{
				Color32 c = px[row + x * sw / w];
				img[x, y] = new Rgba32(c.r, c.g, c.b, 255);
			}
		}
		return img;
	}

	void Write(List<Image<Rgba32>> frames, string path)
	{
		using (Image<Rgba32> gif = frames[0])
		{
			gif.Metadata.GetGifMetadata().RepeatCount = 0;
			gif.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = 100 / Fps;
			for (int i = 1; i < frames.Count; i++)
			{
				ImageFrame<Rgba32> f = gif.Frames.AddFrame(frames[i].Frames.RootFrame);
				f.Metadata.GetGifMetadata().FrameDelay = 100 / Fps;
				frames[i].Dispose();
			}
			gif.SaveAsGif(path);
		}
	}
}

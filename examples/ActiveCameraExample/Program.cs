// Example: runs the ActiveCamera image math on a PNG or PPM file.
using System;
using ActiveCamera;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

class Program {
	static int Main(string[] args) {
		if(args.Length != 1) {
			Console.Error.WriteLine("usage: ActiveCameraExample IMAGE.png|IMAGE.ppm");
			return 1;
		}
		using var img = SixLabors.ImageSharp.Image.Load<Rgba32>(args[0]);
		int w = img.Width, h = img.Height;
		var px = new Color32[w * h];
		for(int y = 0; y < h; ++y) {
			for(int x = 0; x < w; ++x) {
				Rgba32 p = img[x, y];
				px[y * w + x] = new Color32(p.R, p.G, p.B, p.A);
			}
		}
		var m = new math();
		var lum = new byte[w * h];
		var tmp = new byte[w * h];
		m.color32ToY(lum, px, w, h, ConvertDirection.None);
		// Box blur of radius 2 along X, then Y back into lum (an image under 5x5 is left as it is).
		m.boxblurY(tmp, lum, w, h, 2, math.MathOperation.Direction_X);
		m.boxblurY(lum, tmp, w, h, 2, math.MathOperation.Direction_Y);
		int dw = Math.Max(1, w / 2), dh = Math.Max(1, h / 2);
		var small = new byte[dw * dh];
		m.downscaleY(small, lum, dw, dh, w, h);
		Console.WriteLine("image " + w + "x" + h + ", blurred and downscaled to " + dw + "x" + dh);
		Console.WriteLine("mean brightness: " + m.calcAvg(small));
		// count has a fixed threshold: pixels of 128 or more.
		Console.WriteLine("bright pixels (>= 128): " + m.count(small, dw, new ActiveCamera.Point(0, 0), new ActiveCamera.Size(dw, dh)));
		return 0;
	}
}

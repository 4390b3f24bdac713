using System;
using ActiveCamera;
using UnityEngine;
using Xunit;
using Op = ActiveCamera.math.MathOperation;

public class ActiveCameraMathTests {
	math m = new math();

	static Color32 G(byte v) { return new Color32(v, v, v, v); }

	[Fact]
	public void ColourToBrightnessAndBackWithFlips() {
		// 3x2: red, green, blue / white, black, grey 100. Y = (77r + 150g + 29b) >> 8.
		var src = new[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255),
			new Color32(255, 255, 255, 255), new Color32(0, 0, 0, 255), new Color32(100, 100, 100, 255) };
		var cases = new (ConvertDirection f, byte[] y)[] {
			(ConvertDirection.None, new byte[] { 76, 149, 28, 255, 0, 100 }),
			(ConvertDirection.LeftRight, new byte[] { 28, 149, 76, 100, 0, 255 }),
			(ConvertDirection.UpDown, new byte[] { 255, 0, 100, 76, 149, 28 }),
			(ConvertDirection.UpDown | ConvertDirection.LeftRight, new byte[] { 100, 0, 255, 28, 149, 76 }) };
		foreach(var c in cases) {
			var y = new byte[6];
			m.color32ToY(y, src, 3, 2, c.f);
			Assert.Equal(c.y, y);
			// The same flip undoes itself; alpha gets the brightness too.
			var back = new Color32[6];
			m.yToColor32(back, y, 3, 2, c.f);
			Assert.Equal(new[] { G(76), G(149), G(28), G(255), G(0), G(100) }, back);
		}
	}

	[Fact]
	public void PixelArithmetic() {
		var src = new byte[] { 100, 50, 7 };	// longer than dst: only dst.Length pixels are used
		Func<Op, byte[]> y = op => { var d = new byte[] { 200, 10 }; m.operateY(d, src, op); return d; };
		Assert.Equal(new byte[] { 255, 60 }, y(Op.Add));
		Assert.Equal(new byte[] { 100, 0 }, y(Op.DstSubSrc));
		Assert.Equal(new byte[] { 0, 40 }, y(Op.SrcSubDst));
		Assert.Equal(new byte[] { 100, 40 }, y(Op.AbsSub));
		Assert.Equal(new byte[] { 64, 2 }, y(Op.And));
		Assert.Equal(new byte[] { 236, 58 }, y(Op.Or));
		Assert.Equal(new byte[] { 172, 56 }, y(Op.Xor));
		Assert.Equal(new byte[] { 200, 10 }, y(Op.AddParam1));
		Assert.Equal(new byte[] { 100, 50 }, y(Op.None));

		Func<Op, byte, byte, byte[]> s = (op, p1, p2) => { var d = new byte[] { 200, 3 }; m.operateYScalar(d, p1, p2, op); return d; };
		Assert.Equal(new byte[] { 8, 3 }, s(Op.AndParam1, 0x0f, 0));
		Assert.Equal(new byte[] { 207, 15 }, s(Op.OrParam1, 0x0f, 0));
		Assert.Equal(new byte[] { 199, 12 }, s(Op.XorParam1, 0x0f, 0));
		Assert.Equal(new byte[] { 255, 103 }, s(Op.AddParam1, 100, 0));
		Assert.Equal(new byte[] { 100, 0 }, s(Op.SubParam1, 100, 0));
		Assert.Equal(new byte[] { 255, 6 }, s(Op.MultiParam1, 2, 0));
		Assert.Equal(new byte[] { 144, 6 }, s(Op.LeftShiftParam1, 1, 0));
		Assert.Equal(new byte[] { 0, 128 }, s(Op.LeftShiftParam1, 9, 0));	// capped at 7
		Assert.Equal(new byte[] { 100, 1 }, s(Op.RightShiftParam1, 1, 0));
		Assert.Equal(new byte[] { 0, 0 }, s(Op.RightShiftParam1, 9, 0));	// capped at 8
		Assert.Equal(new byte[] { 200, 50 }, s(Op.LtParam1ToParam2, 200, 50));
		Assert.Equal(new byte[] { 50, 50 }, s(Op.LeParam1ToParam2, 200, 50));
		Assert.Equal(new byte[] { 50, 3 }, s(Op.GtParam1ToParam2, 3, 50));
		Assert.Equal(new byte[] { 50, 50 }, s(Op.GeParam1ToParam2, 3, 50));
		Assert.Equal(new byte[] { 200, 3 }, s(Op.Add, 1, 1));

		var cs = new[] { new Color32(0x3c, 0x3c, 0x3c, 0x3c), G(1) };
		Func<Op, Color32> c = op => { var d = new[] { new Color32(0xf0, 0x0f, 0xff, 0x00) }; m.operateColor32(d, cs, op); return d[0]; };
		Assert.Equal(new Color32(0x30, 0x0c, 0x3c, 0x00), c(Op.And));
		Assert.Equal(new Color32(0xfc, 0x3f, 0xff, 0x3c), c(Op.Or));
		Assert.Equal(new Color32(0xcc, 0x33, 0xc3, 0x3c), c(Op.Xor));
		Assert.Equal(cs[0], c(Op.None));
		Assert.Equal(new Color32(0xf0, 0x0f, 0xff, 0x00), c(Op.Add));
	}

	[Fact]
	public void ConvolutionAndBoxBlur() {
		var src = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };	// 4x3
		var d = new byte[12];
		// Up-left plus twice the right neighbour, border 50.
		m.convoluteY3x3(d, src, 4, 3, 50, new int[,] { { 1, 0, 0 }, { 0, 0, 2 }, { 0, 0, 0 } });
		Assert.Equal(new byte[] { 54, 56, 58, 150, 62, 15, 18, 103, 70, 27, 30, 107 }, d);
		// 100 x the pixel below minus the pixel, border 0: clamped to 255 above, 0 in the bottom row.
		m.convoluteY3x3(d, src, 4, 3, 0, new int[,] { { 0, 0, 0 }, { 0, -1, 0 }, { 0, 100, 0 } });
		Assert.Equal(new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 0, 0, 0, 0 }, d);

		// 4x4, radius 1: mean of 3 rounded down, edge pixels repeated outside.
		var b = new byte[] { 0, 3, 6, 30, 9, 9, 9, 9, 90, 0, 0, 3, 0, 0, 0, 0 };
		var o = new byte[16];
		m.boxblurY(o, b, 4, 4, 1, Op.Direction_X);
		Assert.Equal(new byte[] { 1, 3, 13, 22, 9, 9, 9, 9, 60, 30, 1, 2, 0, 0, 0, 0 }, o);
		var yb = new byte[] { 3, 5, 7, 23, 33, 4, 5, 14, 33, 3, 3, 4, 30, 0, 0, 1 };
		m.boxblurY(o, b, 4, 4, 1, Op.Direction_Y);
		Assert.Equal(yb, o);
		o = new byte[16];
		m.boxblurY(o, b, 4, 4, 0, Op.Direction_Y);	// radius below 1 is taken as 1
		Assert.Equal(yb, o);
	}

	[Fact]
	public void DownscaleAndUpscale() {
		// 5x5 to 2x2: 2x2 block means; the last column and row (255) are left out.
		var src = new byte[] { 1, 3, 10, 20, 255, 5, 7, 30, 41, 255, 0, 0, 100, 100, 255, 0, 1, 100, 101, 255, 255, 255, 255, 255, 255 };
		var d = new byte[4];
		m.downscaleY(d, src, 2, 2, 5, 5);
		Assert.Equal(new byte[] { 4, 25, 0, 100 }, d);
		m.downscaleY(d, new byte[] { 9, 8, 7, 6, 5 }, 2, 2, 2, 2);	// same size copies the first 2x2 of a longer source
		Assert.Equal(new byte[] { 9, 8, 7, 6 }, d);
		m.upscaleY(d, new byte[] { 1, 2, 3, 4, 5 }, 2, 2, 2, 2);
		Assert.Equal(new byte[] { 1, 2, 3, 4 }, d);

		// 3x2 to 8x5: 2x2 blocks, 2 leftover columns repeat the row's last pixel, 1 leftover row the last row.
		var u = new byte[40];
		m.upscaleY(u, new byte[] { 1, 2, 3, 4, 5, 6 }, 8, 5, 3, 2);
		byte[] r0 = { 1, 1, 2, 2, 3, 3, 3, 3 }, r1 = { 4, 4, 5, 5, 6, 6, 6, 6 };
		var e = new byte[40];
		for(int i = 0; i < 5; ++i) (i < 2 ? r0 : r1).CopyTo(e, i * 8);
		Assert.Equal(e, u);
	}

	[Fact]
	public void MotionMeasures() {
		// Differences beyond +-10 mark 255, the rest halve the old mark.
		var o = new byte[] { 200, 200, 200, 9 };
		m.absDiff(o, new byte[] { 100, 100, 100, 0, 1 }, new byte[] { 111, 89, 110, 0, 1 }, 10);
		Assert.Equal(new byte[] { 255, 255, 100, 4 }, o);
		Assert.Equal(2, m.calcAvg(new byte[] { 1, 2, 4 }));

		// 4x3; the 2x2 rectangle at (1,0) holds 127, 128, 0, 128.
		var img = new byte[] { 0, 127, 128, 255, 200, 0, 128, 9, 255, 255, 255, 255 };
		Assert.Equal(2, m.count(img, 4, new Point(1, 0), new Size(2, 2)));
		Point c;
		Assert.Equal(2, m.countWithCenter(img, 4, new Point(1, 0), new Size(2, 2), out c));
		Assert.Equal(new Point(2, 0), c);	// mean position of the bright pixels (2,0) and (2,1)
		Assert.Equal(0, m.countWithCenter(img, 4, new Point(0, 0), new Size(2, 1), out c));
		Assert.Equal(new Point(1, 0), c);	// nothing bright: middle of the rectangle

		// 6x4, rectangle rows 1..3: the only centre row is 2. Centre (2,1) = 3 counts; 255 and 2 do not.
		var s = new byte[] { 200, 200, 200, 200, 200, 200, 10, 20, 40, 0, 0, 0, 30, 3, 255, 2, 0, 0, 50, 70, 90, 0, 0, 0 };
		Point dir = m.calcDirection(s, 6, new Point(0, 1), new Size(6, 3));
		Assert.Equal(new Point((40 - 10) + 2 * (255 - 30) + (90 - 50), (50 - 10) + 2 * (70 - 20) + (90 - 40)), dir);
	}

	[Fact]
	public void GuardsLeaveOutputUntouched() {
		Func<int, byte[]> f = n => { var a = new byte[n]; Array.Fill(a, (byte)7); return a; };
		var d = f(4);
		m.color32ToY(d, new Color32[5], 5, 1, ConvertDirection.None);	// dst shorter than src
		m.color32ToY(d, new Color32[4], 0, 1, ConvertDirection.None);
		m.convoluteY3x3(d, f(4), 2, 2, 0, new int[3, 3]);	// under 3x3
		m.convoluteY3x3(d, f(9), 3, 3, 0, null);
		m.operateY(d, f(3), Op.None);	// dst longer than src
		m.operateY(d, null, Op.Add);
		m.operateYScalar(null, 1, 1, Op.AddParam1);
		m.downscaleY(d, f(16), 2, 2, 1, 4);	// narrower source
		m.downscaleY(d, f(12), 4, 4, 4, 3);	// dst too short
		m.upscaleY(d, f(4), 1, 4, 2, 2);	// narrower target
		m.boxblurY(d, f(4), 2, 2, 1, Op.Direction_X);	// smaller than the window
		m.boxblurY(d, f(5), 5, 1, 1, Op.Direction_X);	// lengths differ
		m.boxblurY(d, f(4), 2, 2, 1, Op.Add);	// not a direction
		Assert.Equal(f(4), d);
		var cd = new[] { G(7) };
		m.yToColor32(cd, new byte[] { 1, 2 }, 2, 1, ConvertDirection.None);
		m.operateColor32(cd, new Color32[0], Op.None);
		Assert.Equal(G(7), cd[0]);
	}
}

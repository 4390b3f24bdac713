/*
 * Processes single-channel 8-bit images held as flat row-major byte arrays, where pixel (x, y)
 * sits at index y * w + x. It converts Unity Color32 frames to luminance and back, with optional
 * vertical and horizontal flips. It also combines frames per pixel, marks changed pixels with a
 * fading trail, counts bright pixels and finds their centroid, and sums edge gradients over a
 * rectangle. The remaining methods run a 3x3 convolution, rescale by integer factors and apply a
 * one-axis box blur. No method keeps state between calls, so callers chain them by passing one
 * call's output array into the next.
 */
using UnityEngine;
using System;

namespace ActiveCamera {
	public class math {

		/// <summary>
		/// Values up to AbsSub pick a two-array operation for operateY, where only None, And, Or
		/// and Xor are also handled by operateColor32. Direction_X and Direction_Y pick boxblurY's
		/// axis. The Param1 values and the four comparison values belong to operateYScalar. Any
		/// method given a value it has no case for leaves dst unchanged.
		/// </summary>
		public enum MathOperation {
			None,
			And,
			Direction_X,
			Direction_Y,
			Or,
			Xor,
			Add,
			DstSubSrc,
			SrcSubDst,
			AbsSub,
			
			AndParam1,
			OrParam1,
			XorParam1,
			AddParam1,
			SubParam1,
			MultiParam1,
			LeftShiftParam1,
			RightShiftParam1,
			
			LtParam1ToParam2,
			LeParam1ToParam2,
			GtParam1ToParam2,
			GeParam1ToParam2
		};

		/// <summary>
		/// Bounds the division table in boxblurY: at radius 32 the window is 65 pixels, so the
		/// table holds 65 * 255 + 1 = 16576 entries.
		/// </summary>
		private const int MAX_BOXBLUR_RADIUS = 32;
		
		/// <summary>
		/// Loops over o.Length, so a and b must be at least that long. A pixel whose difference
		/// exceeds the threshold becomes 255; any other pixel keeps half its previous value, so old
		/// changes fade as 255, 127, 63 and so on.
		/// </summary>
		public void absDiff(byte[] o, byte[] a, byte[] b, int threshold) {
			int count = 0;
			int len = o.Length;
			int th = threshold;
			int nth = -threshold;
			int sub = 0;
			
			for(; count < len; ++count) {
				sub = a[count];
				sub -= b[count];
				// With threshold 10, a=100 and b=85 gives 15, which becomes 255, while b=90 gives
				// exactly 10, which is not marked and is halved.
				o[count] = (sub > th || sub < nth) ? (byte)0xff : (byte)(o[count] >> 1);
			}
		}
		
		public int calcAvg(byte[] data) {
			int size = data.Length;
			int sum = 0;
			for(int i = 0; i < size; ++i) {
				sum += data[i];
			}
			// Integer division truncates the mean (for 1, 2 and 2 the result is 1), and an empty
			// array throws DivideByZeroException.
			return sum / size;
		}
		
		/// <summary>
		/// The rectangle must lie inside the image, because indices are not checked against w or
		/// the array length.
		/// </summary>
		public int count(byte[] data, int w, Point pos, Size size) {
			int cnt = 0;
			// Index of the rectangle's top-left pixel; adding w at the end of each row moves it
			// one row down.
			int count = pos.y * w + pos.x;
			
			for(int h = 0; h < size.h; ++h) {
				for(int wi = 0; wi < size.w; ++wi) {
					int val = data[count + wi];
					// For a byte, val >> 7 is 1 for 128 to 255 and 0 below, so this counts pixels
					// of at least 128.
					cnt += val >> 7;
				}
				count += w;
			}
			return cnt;
		}

		/// <summary>
		/// cnt counts pixels of 128 or more, and center is the mean position of those pixels. w is
		/// the row stride, and wi and h are absolute image coordinates.
		/// </summary>
		public int countWithCenter(byte[] data, int w, Point pos, Size size, out Point center) {
			int cnt = 0;
			// Holds only the row start: wi already carries the absolute x, unlike count(), which
			// folds pos.x into its index.
			int count = pos.y * w;
			int sumx = 0, sumy = 0;

			int bottomh = pos.y + size.h;
			int rightw = pos.x + size.w;
			for(int h = pos.y; h < bottomh; ++h) {
				for(int wi = pos.x; wi < rightw; ++wi) {
					int val = data[count + wi];
					cnt += val >> 7;
					sumy += h * (val >> 7);
					sumx += wi * (val >> 7);
				}
				count += w;
			}
			
			// The centroid is truncated: bright pixels at x=3 and x=6 give sumx 9 and cnt 2, so
			// center.x is 4.
			if(cnt > 0) {
				center.x = sumx / cnt;
				center.y = sumy / cnt;
			} else {
				// With no bright pixel the rectangle's middle is returned, so pos (10,20) and size
				// (8,6) give (14,23).
				center.x = pos.x + (size.w >> 1);
				center.y = pos.y + (size.h >> 1);
			}
			return cnt;
		}
		
		/// <summary>
		/// Sums Sobel-style gradients over the rectangle. x is the right column minus the left
		/// column, weighted 1,2,1, and y is the bottom row minus the top row. Both totals are
		/// unnormalised and can be negative.
		/// </summary>
		public Point calcDirection(byte[] data, int w, Point pos, Size size) {
			Point ret;
			int x = 0, y = 0;
			// Starts one row below pos.y, so the upper neighbour row never goes above the
			// rectangle. h only counts iterations.
			int count = (pos.y + 1) * w + pos.x;
			int valup, valdo;
			int val_00, val_10, val_20;
			int val_01, val_11, val_21;
			int val_02, val_12, val_22;
			
			int starth = 1;			// 上下輪郭加味しない
			int endh = size.h - 1;	// 上下輪郭加味しない
			int startw = 2;			// 左右輪郭2ピクセルは加味しない
			int endw = size.w - 2;	// 左右輪郭2ピクセルは加味しない
			
			for(int h = starth; h < endh; ++h)
			{
				// valup and valdo are the row above and the row below. The first two columns are
				// preloaded so the first shift completes a 3-wide window.
				valup = count - w;
				valdo = count + w;
				val_10 = data[valup];
				val_20 = data[valup + 1];
				val_11 = data[count];
				val_21 = data[count + 1];
				val_12 = data[valdo];
				val_22 = data[valdo + 1];
				// In val_CR names, C is the column (0 left, 2 right) and R is the row (0 up, 2
				// down). Each step shifts the window right and reads column wi. The centre
				// therefore sits at wi - 1, so for size.w = 8 the loop runs wi 2..5 and the
				// centres are columns 1..4.
				for(int wi = startw; wi < endw; ++wi) {
					val_00 = val_10;
					val_10 = val_20;
					val_20 = data[valup + wi];
					val_01 = val_11;
					val_11 = val_21;
					val_21 = data[count + wi];
					val_02 = val_12;
					val_12 = val_22;
					val_22 = data[valdo + wi];
					// Skips centres of 0 to 2 and 255, so only mid-range values, such as the
					// halved trail from absDiff, contribute.
					if(val_11 > 2 && val_11 < 0xff) {
						x += (val_20 - val_00) + ((val_21 - val_01) << 1) + (val_22 - val_02);
						y += (val_02 - val_00) + ((val_12 - val_10) << 1) + (val_22 - val_20);
					}
				}
				count += w;
			}

			ret.x = x;
			ret.y = y;
			return ret;
		}
		
		// 2D to 1D (Red : Green : Blue = 77 : 150 : 29)
		// 下記 color32ToY(byte[] dst, Color32[] src, int w, int h, ConvertDirection flag) で使う
		protected byte color32ToY(Color32 c) {
			// The weights add up to 256, so the shift by 8 gives a weighted mean: pure white gives
			// 255 * 256 >> 8 = 255, which fits in a byte.
			int sum = 77 * c.r;	// c.r * 25 + c.r * 50 + c.r * 2
			sum += 150 * c.g;
			sum += 29 * c.b;
			sum >>= 8;
			return (byte)sum;
		}

		// RGBAフォーマットのデータを Y 成分だけのデータに変換する
		public void color32ToY(byte[] dst, Color32[] src, int w, int h, ConvertDirection flag) {
			// The guard compares array lengths but the loops run to w * h, so both arrays must
			// hold at least w * h elements.
			if(dst == null || src == null || dst.Length < src.Length || w <= 0 || h <= 0) return;
			
			// UpDown writes source row j to dst row h-1-j, and LeftRight writes column c to w-1-c.
			// Both together rotate the image by 180 degrees.
			if((flag & ConvertDirection.UpDown) != 0) {
				for(int j = 0; j < h; ++j) {
					int jw = w * j;
					if((flag & ConvertDirection.LeftRight) != 0) {
						int count = 0;
						// Last pixel of the mirrored row: with w=4, h=3 and j=0 this is 4*2+3 =
						// 11, so src[0] lands in dst[11].
						int countb = w * (h - j - 1) + w - 1;
						for(; count < w; ++count) {
							dst[countb - count] = color32ToY(src[jw + count]);
						}
					} else {
						int count = 0;
						int countb = w * (h - j - 1);
						for(; count < w; ++count) {
							dst[countb + count] = color32ToY(src[jw + count]);
						}
					}
				}
			} else {
				for(int j = 0; j < h; ++j) {
					int jw = w * j;
					if((flag & ConvertDirection.LeftRight) != 0)
					{
						int count = 0;
						int countb = jw + w - 1;
						for(; count < w; ++count) {
							dst[countb - count] = color32ToY(src[jw + count]);
						}
					} else {
						int count = 0;
						int countb = jw;
						for(; count < w; ++count) {
							dst[countb + count] = color32ToY(src[jw + count]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Inverse of color32ToY, using the same flip mapping; each grey value is copied into all
		/// four channels.
		/// </summary>
		public void yToColor32(Color32[] dst, byte[] src, int w, int h, ConvertDirection flag) {
			if(dst == null || src == null || dst.Length < src.Length || w <= 0 || h <= 0) return;

			Color32 c;
			
			if((flag & ConvertDirection.UpDown) != 0) {
				for(int j = 0; j < h; ++j) {
					int jw = w * j;
					if((flag & ConvertDirection.LeftRight) != 0) {
						int countb = w * (h - j - 1) + w - 1;
						for(int count = 0; count < w; ++count) {
							byte val = src[jw + count];
							// Alpha also takes the luminance, so black pixels come out fully
							// transparent.
							c.a = c.r = c.g = c.b = val;
							dst[countb - count] = c;
						}
					} else {
						int countb = w * (h - j - 1);
						for(int count = 0; count < w; ++count) {
							byte val = src[jw + count];
							c.a = c.r = c.g = c.b = val;
							dst[countb + count] = c;
						}
					}
				}
			} else {
				for(int j = 0; j < h; ++j) {
					int jw = w * j;
					if((flag & ConvertDirection.LeftRight) != 0)
					{
						int countb = jw + w - 1;
						for(int count = 0; count < w; ++count) {
							byte val = src[jw + count];
							c.a = c.r = c.g = c.b = val;
							dst[countb - count] = c;
						}
					} else {
						int countb = jw;
						for(int count = 0; count < w; ++count) {
							byte val = src[jw + count];
							c.a = c.r = c.g = c.b = val;
							dst[countb + count] = c;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// core[r, c] weights the neighbour at row offset r-1 and column offset c-1, and a[,]
		/// mirrors that layout. Neighbours outside the image read as borderfill. No division is
		/// applied, so the kernel must already be scaled: all-ones would saturate, and core[1,1]=1
		/// with zeros elsewhere copies the image. dst is not length-checked and needs w * h
		/// elements.
		/// </summary>
		public void convoluteY3x3(byte[] dst, byte[] src, int w, int h, byte borderfill, int[,] core) {
			if(dst == null || src == null || w < 3 || h < 3 || core == null) return;

			byte[,] a = new byte[3, 3];
			int sum;
			int add;
			
			// On the first row the row above lies wholly outside, so its contribution is the
			// constant borderfill times the sum of core row 0.
			add = borderfill * (core[0, 0] + core[0, 1] + core[0, 2]);
			// Column 1 of the window holds the left border and column 2 holds pixel 0, so the
			// first shift centres the window on column 0.
			a[1, 1] = borderfill;		a[1, 2] = src[0];
			a[2, 1] = borderfill;		a[2, 2] = src[w];
			// Runs to w-2; the last column is done after the loop with borderfill as its right
			// neighbour.
			for(int wl = 0; wl < (w - 1); ++wl)
			{
				a[1, 0] = a[1, 1];		a[1, 1] = a[1, 2];		a[1, 2] = src[wl + 1];
				a[2, 0] = a[2, 1];		a[2, 1] = a[2, 2];		a[2, 2] = src[w + wl + 1];
				sum = add + a[1, 0] * core[1, 0] + a[1, 1] * core[1, 1] + a[1, 2] * core[1, 2] +
							a[2, 0] * core[2, 0] + a[2, 1] * core[2, 1] + a[2, 2] * core[2, 2];
				// Clamps to 0..255, since negative kernel weights can drive the sum below zero.
				dst[wl] = (byte)(sum > 255 ? 255 : sum < 0 ? 0 : sum);
			}
			a[1, 0] = a[1, 1];		a[1, 1] = a[1, 2];		a[1, 2] = borderfill;
			a[2, 0] = a[2, 1];		a[2, 1] = a[2, 2];		a[2, 2] = borderfill;
			sum = add + a[1, 0] * core[1, 0] + a[1, 1] * core[1, 1] + a[1, 2] * core[1, 2] +
						a[2, 0] * core[2, 0] + a[2, 1] * core[2, 1] + a[2, 2] * core[2, 2];
			dst[w - 1] = (byte)(sum > 255 ? 255 : sum < 0 ? 0 : sum);
			
			// Interior rows use all nine taps and rebuild the window at each row start.
			for(int hl = 1; hl < (h - 1); ++hl) {
				a[0, 1] = borderfill;		a[0, 2] = src[w * (hl - 1)];
				a[1, 1] = borderfill;		a[1, 2] = src[w * hl];
				a[2, 1] = borderfill;		a[2, 2] = src[w * (hl + 1)];
				for(int wl = 0; wl < (w - 1); ++wl)
				{
					a[0, 0] = a[0, 1];		a[0, 1] = a[0, 2];		a[0, 2] = src[w * (hl - 1)  + wl + 1];
					a[1, 0] = a[1, 1];		a[1, 1] = a[1, 2];		a[1, 2] = src[w * hl        + wl + 1];
					a[2, 0] = a[2, 1];		a[2, 1] = a[2, 2];		a[2, 2] = src[w * (hl + 1)  + wl + 1];
					sum = a[0, 0] * core[0, 0] + a[0, 1] * core[0, 1] + a[0, 2] * core[0, 2] +
								a[1, 0] * core[1, 0] + a[1, 1] * core[1, 1] + a[1, 2] * core[1, 2] +
								a[2, 0] * core[2, 0] + a[2, 1] * core[2, 1] + a[2, 2] * core[2, 2];
					dst[hl * w + wl] = (byte)(sum > 255 ? 255 : sum < 0 ? 0 : sum);
				}
				a[0, 0] = a[0, 1];		a[0, 1] = a[0, 2];		a[0, 2] = borderfill;
				a[1, 0] = a[1, 1];		a[1, 1] = a[1, 2];		a[1, 2] = borderfill;
				a[2, 0] = a[2, 1];		a[2, 1] = a[2, 2];		a[2, 2] = borderfill;
				sum = a[0, 0] * core[0, 0] + a[0, 1] * core[0, 1] + a[0, 2] * core[0, 2] +
							a[1, 0] * core[1, 0] + a[1, 1] * core[1, 1] + a[1, 2] * core[1, 2] +
							a[2, 0] * core[2, 0] + a[2, 1] * core[2, 1] + a[2, 2] * core[2, 2];
				dst[hl * w + w - 1] = (byte)(sum > 255 ? 255 : sum < 0 ? 0 : sum);
			}
			// On the bottom row the row below is outside, so core row 2 collapses into a constant
			// in the same way.
			add = borderfill * (core[2, 0] + core[2, 1] + core[2, 2]);
			a[0, 1] = borderfill;		a[0, 2] = src[w * (h - 2)];
			a[1, 1] = borderfill;		a[1, 2] = src[w * (h - 1)];
			for(int wl = 0; wl < (w - 1); ++wl)
			{
				a[0, 0] = a[0, 1];		a[0, 1] = a[0, 2];		a[0, 2] = src[w * (h - 2) + wl + 1];
				a[1, 0] = a[1, 1];		a[1, 1] = a[1, 2];		a[1, 2] = src[w * (h - 1) + wl + 1];
				sum = a[0, 0] * core[0, 0] + a[0, 1] * core[0, 1] + a[0, 2] * core[0, 2] +
							a[1, 0] * core[1, 0] + a[1, 1] * core[1, 1] + a[1, 2] * core[1, 2] + add;
				dst[w * (h - 1) + wl] = (byte)(sum > 255 ? 255 : sum < 0 ? 0 : sum);
			}
			a[0, 0] = a[0, 1];		a[0, 1] = a[0, 2];		a[0, 2] = borderfill;
			a[1, 0] = a[1, 1];		a[1, 1] = a[1, 2];		a[1, 2] = borderfill;
			sum = a[0, 0] * core[0, 0] + a[0, 1] * core[0, 1] + a[0, 2] * core[0, 2] +
						a[1, 0] * core[1, 0] + a[1, 1] * core[1, 1] + a[1, 2] * core[1, 2] + add;
			dst[w * h - 1] = (byte)(sum > 255 ? 255 : sum < 0 ? 0 : sum);
		}
		
		public void operateColor32(Color32[] dst, Color32[] src, MathOperation operate) {
			// 異常値の場合は終了(dstの要素数>srcの要素数などの場合も含む)
			if(dst == null || src == null || dst.Length > src.Length || dst.Length <= 0) return;
			
			// Works on dst.Length elements and needs src to be at least as long. Every channel is
			// combined, alpha included.
			switch(operate) {
			case MathOperation.None:
				for(int count = 0; count < dst.Length; ++count) {
					dst[count] = src[count];
				}
				break;
			case MathOperation.And:
				for(int count = 0; count < dst.Length; ++count) {
					dst[count].a &= src[count].a;
					dst[count].r &= src[count].r;
					dst[count].g &= src[count].g;
					dst[count].b &= src[count].b;
				}
				break;
			case MathOperation.Or:
				for(int count = 0; count < dst.Length; ++count) {
					dst[count].a |= src[count].a;
					dst[count].r |= src[count].r;
					dst[count].g |= src[count].g;
					dst[count].b |= src[count].b;
				}
				break;
			case MathOperation.Xor:
				for(int count = 0; count < dst.Length; ++count) {
					dst[count].a ^= src[count].a;
					dst[count].r ^= src[count].r;
					dst[count].g ^= src[count].g;
					dst[count].b ^= src[count].b;
				}
				break;
			}
		}

		/// <summary>
		/// dst is both an input and the output; ops that subtract or add saturate to 0..255. With
		/// dst 200 and src 100: Add gives 255, DstSubSrc 100, SrcSubDst 0 and AbsSub 100.
		/// </summary>
		public void operateY(byte[] dst, byte[] src, MathOperation operate) {
			if(dst == null || src == null || dst.Length > src.Length || dst.Length <= 0) return;
			
			switch(operate) {
			case MathOperation.None:
				Array.Copy(src, dst, dst.Length);
				break;
			case MathOperation.And:
				for(int count = 0; count < dst.Length; ++count) {
					int src1 = dst[count];
					int src2 = src[count];
					dst[count] = (byte)(src1 & src2);
				}
				break;
			case MathOperation.Or:
				for(int count = 0; count < dst.Length; ++count) {
					int src1 = dst[count];
					int src2 = src[count];
					dst[count] = (byte)(src1 | src2);
				}
				break;
			case MathOperation.Xor:
				for(int count = 0; count < dst.Length; ++count) {
					int src1 = dst[count];
					int src2 = src[count];
					dst[count] = (byte)(src1 ^ src2);
				}
				break;
			case MathOperation.Add:
				for(int count = 0; count < dst.Length; ++count) {
					int val = dst[count];
					val += src[count];
					dst[count] = (byte)(val > 255 ? 255 : val);
				}
				break;
			case MathOperation.DstSubSrc:
				for(int count = 0; count < dst.Length; ++count) {
					int val = dst[count];
					val -= src[count];
					dst[count] = (byte)(val < 0 ? 0 : val);
				}
				break;
			case MathOperation.SrcSubDst:
				for(int count = 0; count < dst.Length; ++count) {
					int val = src[count];
					val -= dst[count];
					dst[count] = (byte)(val < 0 ? 0 : val);
				}
				break;
			case MathOperation.AbsSub:
				for(int count = 0; count < dst.Length; ++count) {
					int val = src[count];
					val -= dst[count];
					dst[count] = (byte)(val < 0 ? -val : val);
				}
				break;
			}
		}

		/// <summary>
		/// param2 is used only by the comparison cases, which replace matching pixels with it. For
		/// example, GeParam1ToParam2 with 128 and 255 turns 128..255 into 255 and leaves darker
		/// pixels unchanged.
		/// </summary>
		public void operateYScalar(byte[] dst, byte param1, byte param2, MathOperation operate) {
			if(dst == null || dst.Length <= 0) return;
			
			switch(operate) {
			case MathOperation.AndParam1:
				for(int count = 0; count < dst.Length; ++count) {
					int src1 = dst[count];
					dst[count] = (byte)(src1 & param1);
				}
				break;
			case MathOperation.OrParam1:
				for(int count = 0; count < dst.Length; ++count) {
					int src1 = dst[count];
					dst[count] = (byte)(src1 | param1);
				}
				break;
			case MathOperation.XorParam1:
				for(int count = 0; count < dst.Length; ++count) {
					int src1 = dst[count];
					dst[count] = (byte)(src1 ^ param1);
				}
				break;
			case MathOperation.AddParam1:
				for(int count = 0; count < dst.Length; ++count) {
					int val = dst[count];
					val += param1;
					dst[count] = (byte)(val > 255 ? 255 : val);
				}
				break;
			case MathOperation.SubParam1:
				for(int count = 0; count < dst.Length; ++count) {
					int val = dst[count];
					val -= param1;
					dst[count] = (byte)(val < 0 ? 0 : val);
				}
				break;
			// Saturates: 100 times 3 gives 300, which is stored as 255.
			case MathOperation.MultiParam1:
				for(int count = 0; count < dst.Length; ++count) {
					int val = dst[count];
					val *= param1;
					dst[count] = (byte)(val > 255 ? 255 : val);
				}
				break;
			// param1 is a byte, so <= 0 only matches 0. The byte cast drops overflowing bits, so
			// 200 << 1 = 400 is stored as 144.
			case MathOperation.LeftShiftParam1:
				if(param1 <= 0) break;	// 左に0bitシフトするのは無意味なので弾く
				if(param1 > 7) param1 = 7;
				for(int count = 0; count < dst.Length; ++count) {
					int val = dst[count];
					val <<= param1;
					dst[count] = (byte)val;
				}
				break;
			case MathOperation.RightShiftParam1:
				if(param1 <= 0) break;	// 右に0bitシフトするのは無意味なので弾く
				// A shift of 8 clears every byte, so larger values behave the same.
				if(param1 > 8) param1 = 8;
				for(int count = 0; count < dst.Length; ++count) {
					int val = dst[count];
					val >>= param1;
					dst[count] = (byte)val;
				}
				break;
			case MathOperation.LtParam1ToParam2:
				for(int count = 0; count < dst.Length; ++count) {
					if(dst[count] < param1) dst[count] = param2;
				}
				break;
			case MathOperation.LeParam1ToParam2:
				for(int count = 0; count < dst.Length; ++count) {
					if(dst[count] <= param1) dst[count] = param2;
				}
				break;
			case MathOperation.GtParam1ToParam2:
				for(int count = 0; count < dst.Length; ++count) {
					if(dst[count] > param1) dst[count] = param2;
				}
				break;
			case MathOperation.GeParam1ToParam2:
				for(int count = 0; count < dst.Length; ++count) {
					if(dst[count] >= param1) dst[count] = param2;
				}
				break;
			}
		}

		// Y成分のみの画素配列を縮小する
		// dst は縮小後の画素配列
		// src は元画素配列
		// dstw は縮小した後の幅（この値でループしているのでこれを越えない配列である必要がある）
		// dsth は縮小した後の高さ（この値でループしているのでこれを越えない配列である必要がある）
		// srcw は縮小前の幅（１ピクセル横に進むための配列インデックス増分値になる）
		// srch は縮小前の高さ（１ピクセル縦に進むための配列インデックス増分値になる）
		public void downscaleY(byte[] dst, byte[] src, int dstw, int dsth, int srcw, int srch) {
			// Requires the destination to be no larger than the source on each axis; equal sizes
			// fall through to a plain copy.
			if(dst == null || src == null || 
				dst.Length <= 0 || src.Length <= 0 || 
				dst.Length < (dstw * dsth) || src.Length < (srcw * srch) || 
				dstw <= 0 || dsth <= 0 || srcw < dstw || srch < dsth) return;
			
			if(dstw == srcw && dsth == srch) {
				Array.Copy(src, dst, srcw * srch);
				return;
			}
			
			int k, l;
			int m, n;
			int cnt = 0;
			// The scale factors are truncated, so leftover source columns and rows at the right
			// and bottom are ignored. A 10x7 source into 3x2 averages 3x3 blocks and never reads
			// column 9 or row 6.
			int kmax = srcw / dstw;
			int lmax = srch / dsth;
			int lrcp = kmax * lmax;
			
			for(l = 0; l < dsth; ++l) {
				for(k = 0; k < dstw; ++k) {
					cnt = 0;
					n = l * lmax;
					for(int lj = 0; lj < lmax; ++lj) {
						m = k * kmax;
						for(int kj = 0; kj < kmax; ++kj) {
							cnt += src[srcw * (n + lj) + m + kj];
						}
					}
					// lrcp is the block area, so each output is the truncated mean of its block.
					dst[l * dstw + k] = (byte)(cnt / lrcp);
				}
			}
		}

		// Y成分のみの画素配列を拡大する
		// dst は拡大後の画素配列
		// src は元画素配列
		// dstw は拡大した後の幅（この値でループしているのでこれを越えない配列である必要がある）
		// dsth は拡大した後の高さ（この値でループしているのでこれを越えない配列である必要がある）
		// srcw は拡大前の幅（srcw - 1 は拡大後のスキップ幅に対する補正になっているので、拡大前の値である必要がある）
		// srch は拡大前の高さ（拡大後ループで srch - 1 は1列おきにしないように補正している）
		public void upscaleY(byte[] dst, byte[] src, int dstw, int dsth, int srcw, int srch) {
			if(dst == null || src == null || 
				dst.Length <= 0 || src.Length <= 0 || 
				dst.Length < (dstw * dsth) || src.Length < (srcw * srch) || 
				srcw <= 0 || srch <= 0 || dstw < srcw || dsth < srch) return;
			
			if(dstw == srcw && dsth == srch) {
				Array.Copy(src, dst, srcw * srch);
				return;
			}
			
			// Replicates each source pixel into a kmax by lmax block. kdot and ldot are the
			// columns and rows left over after the whole multiples, and they repeat the last
			// source column and row.
			int kmax = dstw / srcw;
			int lmax = dsth / srch;
			int kdot = dstw - (kmax * srcw);
			int ldot = dsth - (lmax * srch);
			// pos is the dst index of the current block's top-left corner.
			int pos = 0;
			byte val;
			
			for(int l = 0; l < srch; ++l) {
				for(int k = 0; k < srcw; ++k) {
					val = src[l * srcw + k];
					for(int lj = 0; lj < lmax; ++lj) {
						for(int kj = 0; kj < kmax; ++kj) {
							dst[pos + dstw * lj + kj] = val;
						}
					}
					pos += kmax;
				}
				// After a full block row pos has moved srcw * kmax columns. Filling the kdot-wide
				// strip brings it to exactly dstw, and adding (lmax-1) * dstw puts it at the start
				// of the next block row.
				val = src[l * srcw + srcw - 1];
				for(int lj = 0; lj < lmax; ++lj) {
					for(int kj = 0; kj < kdot; ++kj) {
						dst[pos + dstw * lj + kj] = val;
					}
				}
				pos += kdot;
				// For 3x2 into 7x5 (kmax 2, lmax 2, kdot 1, ldot 1), row 0 leaves pos at 7 and
				// this step moves it to 14, the start of dst row 2.
				pos += (lmax - 1) * dstw;
			}
			// Bottom strip of ldot rows, copied from the last source row; in the 7x5 example pos
			// runs from 28 to 34.
			for(int k = 0; k < srcw; ++k) {
				val = src[(srch - 1) * srcw + k];
				for(int ldl = 0; ldl < ldot; ++ldl) {
					for(int kj = 0; kj < kmax; ++kj) {
						dst[pos + dstw * ldl + kj] = val;
					}
				}
				pos += kmax;
			}
			// Bottom-right corner of kdot by ldot, taken from the last source pixel; in the
			// example this is dst[34].
			val = src[srch * srcw - 1];
			for(int ldl = 0; ldl < ldot; ++ldl) {
				for(int kdl = 0; kdl < kdot; ++kdl) {
					dst[pos + dstw * ldl + kdl] = val;
				}
			}
		}
		
		// Y成分のみの画素配列にボックスブラーを掛ける
		// dst は加工後の画素配列
		// src は元画素配列
		// w は幅（この値でループしているのでこれを越えない配列である必要がある）
		// h は高さ（この値でループしているのでこれを越えない配列である必要がある）
		// radius はボカスドット数（この値と w と h の値は 2 * radius + 1 <= w && 2 * radius + 1 <= h でなければならない）
		// dir は X 方向か Y 方向かどちらか
		public void boxblurY(byte[] dst, byte[] src, int w, int h, int radius, MathOperation dir) {
			// dst is written while src is still being read behind the window, so the two must be
			// separate arrays. A blur in both directions takes two calls through an intermediate
			// buffer.
			if(dst == null || src == null || src.Length != dst.Length || dst.Length <= 0 || dst.Length < (w * h) ||
				(MathOperation.Direction_X != dir && MathOperation.Direction_Y != dir)) return;
			
			// ボックスブラーのディバインドテーブルを作る都合で radius 値を強制的に制限する
			if(radius < 1) radius = 1;
			// radius is clamped to 1..32, after which the window length radius + size is 2 *
			// radius + 1.
			if(radius > MAX_BOXBLUR_RADIUS) radius = MAX_BOXBLUR_RADIUS;
			int size = radius + 1;
			// Returns when the window is longer than the image on either axis, even for the axis
			// not being blurred.
			if((w < radius + size) || (h < radius + size)) return;
			
			// Precomputes sum / window for every possible sum, truncated, so each pixel needs a
			// lookup instead of a division. With radius 2 the window is 5, the table has 1276
			// entries and div[1000] is 200.
			byte[] div = new byte[((radius + size) * 255) + 1];
			int loc = 0;
			int windowLength = radius + size ;
			int loopmax = (radius + size) * 255;
			while(loc <= loopmax) {
				div[loc] = (byte)((float)loc / windowLength);
				++loc;
			}
			
			// 横方向にブラーを掛けた状態で画素情報を dst に入れる
			if(MathOperation.Direction_X == dir) {
				int wmax = w - radius;
				
				for(int j = 0; j < h; ++j) {
					// Primes the sum for a window centred at -1, with pixels left of the row
					// clamped to the first pixel. That is size copies of pixel 0 plus pixels
					// 0..radius-1, 2 * radius + 1 values in all.
					int sum = src[j * w] * size;
					int wi = 0;
					for(; wi < radius; ++wi) {
						sum += src[j * w + wi];
					}
					wi = 0;
					// The leaving pixel is still left of the row, so the clamped first pixel is
					// subtracted. For row 10,20,30,40 with radius 1 the sum starts at 30, and the
					// outputs are 40/3=13 and then 60/3=20.
					for(; wi <= radius; ++wi) {
						sum -= src[j * w];
						sum += src[j * w + wi + radius];
						dst[j * w + wi] = div[sum];
					}
					// Up to wmax both window ends lie inside the row; continuing the example gives
					// 90/3=30.
					for(; wi < wmax; ++wi) {
						sum -= src[j * w + wi - size];
						sum += src[j * w + wi + radius];
						dst[j * w + wi] = div[sum];
					}
					// The right end is past the row, so the last pixel is added each step; the
					// example ends with 110/3=36.
					for(; wi < w; ++wi) {
						sum -= src[j * w + wi - size];
						sum += src[j * w + w - 1];
						dst[j * w + wi] = div[sum];
					}
				}
			}
			
			// 縦方向にブラーを掛けた状態で画素情報を dst に入れる
			if(MathOperation.Direction_Y == dir) {
				// Same sliding sum taken down each column, with stride w between taps.
				int hmax = h - radius;
				
				for(int j = 0; j < w; ++j) {
					int sum = src[j] * size;
					int hi = 0;
					for(; hi < radius; ++hi) {
						sum += src[j + hi * w];
					}
					hi = 0;
					for(; hi <= radius; ++hi) {
						sum -= src[j];
						sum += src[j + (hi + radius) * w];
						dst[j + hi * w] = div[sum];
					}
					for(; hi < hmax; ++hi) {
						sum -= src[j + (hi - size) * w];
						sum += src[j + (hi + radius) * w];
						dst[j + hi * w] = div[sum];
					}
					for(; hi < h; ++hi) {
						sum -= src[j + (hi - size) * w];
						sum += src[j + (h - 1) * w];
						dst[j + hi * w] = div[sum];
					}
				}
			}
		}
	}
}

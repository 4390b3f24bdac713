// Stand-in for the maker's native camera plug-in (NativeCamera.ImageArray): recorded 1-bit key frames and their file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace NativeCamera {
	// File: "TLIA", then int32 w, h, fps, len (little-endian), then len frames of w*h bits, row by row from the top, low bit first.
	public class ImageArray {
		const int Threshold = 16;
		List<byte[]> frames = new List<byte[]>();
		Dictionary<int, IntPtr> native = new Dictionary<int, IntPtr>();

		public int w { get; private set; }
		public int h { get; private set; }
		public int fps { get; private set; }
		public int len { get { return frames.Count; } }

		public ImageArray(Size size, int fps) {
			w = size.w;
			h = size.h;
			this.fps = fps;
		}

		public ImageArray(string file) : this(File.ReadAllBytes(File.Exists(file) ? file : file + ".bytes")) {}

		public ImageArray(byte[] data) {
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			if (new string(r.ReadChars(4)) != "TLIA") throw new InvalidDataException("not an ImageArray record");
			w = r.ReadInt32();
			h = r.ReadInt32();
			fps = r.ReadInt32();
			int n = r.ReadInt32();
			for (int i = 0; i < n; i++) frames.Add(r.ReadBytes((w * h + 7) / 8));
		}

		// The texture is of the array's size; cells brighter than 16 are set.
		public void addImage(Texture2D src) {
			BitMat b = new BitMat(new Size(w, h));
			b.loadTexture(src, Threshold);
			frames.Add(b.pack());
		}

		// The frame's bits in native memory, kept until free().
		public IntPtr getImage(int index) {
			IntPtr p;
			if (!native.TryGetValue(index, out p)) {
				p = Marshal.AllocHGlobal(frames[index].Length);
				Marshal.Copy(frames[index], 0, p, frames[index].Length);
				native[index] = p;
			}
			return p;
		}

		public BitMat getBitMat(int index) {
			return BitMat.unpack(new Size(w, h), frames[index]);
		}

		public void save(string file) {
			using (BinaryWriter wr = new BinaryWriter(File.Create(file))) {
				wr.Write("TLIA".ToCharArray());
				wr.Write(w);
				wr.Write(h);
				wr.Write(fps);
				wr.Write(len);
				foreach (byte[] f in frames) wr.Write(f);
			}
		}

		public void free() {
			foreach (IntPtr p in native.Values) Marshal.FreeHGlobal(p);
			native.Clear();
			frames.Clear();
		}
	}
}

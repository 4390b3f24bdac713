// Stand-in for AVPro Video's MediaPlayer (with the members the project added to it): opens an MP4 file,
// takes its duration from the header's mvhd box, keeps the play time on engine time (unscaled), seeks,
// and raises ReadyToPlay on the first frame after opening and FinishedPlaying at the end. No picture is decoded.
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo {
	public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo {
		public enum FileLocation {
			AbsolutePathOrURL
		}

		public string m_VideoPath;
		// Project additions: start and end of the part to play (ms; end 0 = to the end of the file), and
		// what runs when that part is done.
		public float starttime;
		public float endtime;
		public Action onFinish;

		MediaPlayerEvent events = new MediaPlayerEvent();
		bool open, readySent, autoPlay, playing, paused, finished;
		float durationMs, timeMs, lastRealtime;

		public IMediaControl Control { get { return this; } }
		public IMediaInfo Info { get { return this; } }
		public MediaPlayerEvent Events { get { return events; } }

		public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true) {
			CloseVideo();
			m_VideoPath = path;
			long duration, timescale;
			if (!ReadMvhd(path, out timescale, out duration)) return false;
			durationMs = (float)(duration * 1000.0 / timescale);
			open = true;
			this.autoPlay = autoPlay;
			return true;
		}

		// Project addition: plays path from startSec to endSec (0 = the end); flag is always false in the
		// scripts and its meaning is unknown, so it is not used. When the part ends before the file does,
		// the player pauses there and runs onFinish; at the end of the file, FinishedPlaying is raised and
		// the listener's doStop runs onFinish.
		public void playVideo(string path, float startSec, float endSec, bool flag, Action onFinish) {
			starttime = startSec * 1000;
			endtime = endSec * 1000;
			this.onFinish = onFinish;
			if (OpenVideoFromFile(FileLocation.AbsolutePathOrURL, path, true)) SeekFast(starttime);
		}

		// Project addition: stops and runs onFinish.
		public void doStop() {
			Stop();
			if (onFinish != null) onFinish();
		}

		public void Play() {
			if (!open) return;
			playing = true;
			paused = false;
			lastRealtime = Time.realtimeSinceStartup;
		}

		public void Pause() {
			if (!playing) return;
			playing = false;
			paused = true;
		}

		public void Stop() {
			playing = false;
			paused = false;
		}

		public void CloseVideo() {
			open = readySent = playing = paused = finished = false;
			durationMs = timeMs = 0;
		}

		void IMediaControl.Rewind() {
			SeekFast(0);
		}

		public void SeekFast(float ms) {
			if (!open) return;
			timeMs = Math.Clamp(ms, 0, durationMs);
			finished = timeMs >= durationMs;
		}

		float IMediaControl.GetCurrentTimeMs() {
			return timeMs;
		}

		bool IMediaControl.IsPlaying() {
			return playing && !finished;
		}

		bool IMediaControl.IsPaused() {
			return paused;
		}

		float IMediaInfo.GetDurationMs() {
			return durationMs;
		}

		void Update() {
			float now = Time.realtimeSinceStartup;
			float dt = now - lastRealtime;
			lastRealtime = now;
			if (!open) return;
			if (!readySent) {
				readySent = true;
				if (autoPlay) Play();
				events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
				return;
			}
			if (!playing || finished) return;
			timeMs += dt * 1000;
			if (endtime > 0 && timeMs >= endtime && endtime < durationMs) {
				timeMs = endtime;
				Pause();
				if (onFinish != null) onFinish();
			} else if (timeMs >= durationMs) {
				timeMs = durationMs;
				finished = true;
				events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
			}
		}

		// Finds moov/mvhd in the file's boxes (each: 32-bit big-endian size, 4-byte type; size 1 = a 64-bit
		// size follows, 0 = to the end of its parent) and reads its timescale and duration (version 0 or 1).
		static bool ReadMvhd(string path, out long timescale, out long duration) {
			timescale = duration = 0;
			if (!File.Exists(path)) return false;
			using (BinaryReader r = new BinaryReader(File.OpenRead(path))) {
				long end = r.BaseStream.Length;
				if (!FindBox(r, "moov", ref end) || !FindBox(r, "mvhd", ref end)) return false;
				int version = r.ReadByte();
				r.ReadBytes(3);
				r.ReadBytes(version == 1 ? 16 : 8);
				timescale = BigEndian(r, 4);
				duration = BigEndian(r, version == 1 ? 8 : 4);
				return timescale > 0;
			}
		}

		// Steps over boxes up to end; on a match the stream is at its content and end becomes the box's end.
		static bool FindBox(BinaryReader r, string type, ref long end) {
			Stream s = r.BaseStream;
			while (s.Position + 8 <= end) {
				long start = s.Position;
				long size = BigEndian(r, 4);
				string t = Encoding.ASCII.GetString(r.ReadBytes(4));
				if (size == 1) size = BigEndian(r, 8);
				else if (size == 0) size = end - start;
				if (size < 8 || start + size > end) return false;
				if (t == type) {
					end = start + size;
					return true;
				}
				s.Position = start + size;
			}
			return false;
		}

		static long BigEndian(BinaryReader r, int n) {
			long v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | r.ReadByte();
			return v;
		}
	}
}

// Stand-in for the Unity engine (audio, text assets, animation, colliders, sprites, canvas groups, immediate GUI): state only, nothing drawn or heard.
using System.IO;
using System.Text;

namespace UnityEngine {
	public class AudioClip : Object {
		internal AudioClip() {
		}
	}

	// Plays by clock: time is the seconds since Play on Time.time, less the time spent paused.
	public class AudioSource : Behaviour {
		float start, pausedAt;
		bool playing, paused;

		public AudioClip clip { get; set; }

		public void Play() {
			playing = true;
			paused = false;
			start = Time.time;
		}

		public void Pause() {
			if (!playing || paused) return;
			paused = true;
			pausedAt = Time.time;
		}

		public void UnPause() {
			if (!paused) return;
			paused = false;
			start += Time.time - pausedAt;
		}

		public float time { get { return playing ? (paused ? pausedAt : Time.time) - start : 0; } }
	}

	public class TextAsset : Object {
		byte[] data;

		public TextAsset(string text) {
			data = Encoding.UTF8.GetBytes(text);
		}

		// Not Unity: the host makes a text asset from a file, named like it without the extension.
		public static TextAsset FromFile(string path) {
			TextAsset t = new TextAsset("");
			t.data = File.ReadAllBytes(path);
			t.name = Path.GetFileNameWithoutExtension(path);
			return t;
		}

		// UTF-8, a byte-order mark dropped.
		public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8).ReadToEnd(); } }
		public byte[] bytes { get { return data; } }
	}

	public class Animation : Behaviour {
		public bool isPlaying { get; private set; }

		public bool Play() {
			isPlaying = true;
			return true;
		}

		public void Stop() {
			isPlaying = false;
		}
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider {}

	public class Sprite : Object {}

	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1;
	}

	public static class GUI {
		// No input device, so a button is never clicked.
		public static bool Button(Rect position, string text) {
			return false;
		}
	}

	public class GUITexture : Behaviour {
		public Texture texture { get; set; }
	}
}

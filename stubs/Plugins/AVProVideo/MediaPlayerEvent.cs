// Stand-in for AVPro Video's MediaPlayerEvent: the player's events handed to its listeners.
using System;
using System.Collections.Generic;

namespace RenderHeads.Media.AVProVideo {
	public class MediaPlayerEvent {
		/// <summary>
		/// AVPro Video's EventType has more values, such as Started and Error; this stub defines
		/// only ReadyToPlay and FinishedPlaying.
		/// </summary>
		public enum EventType {
			ReadyToPlay,
			FinishedPlaying
		}

		List<Action<MediaPlayer, EventType, ErrorCode>> listeners = new List<Action<MediaPlayer, EventType, ErrorCode>>();

		public void AddListener(Action<MediaPlayer, EventType, ErrorCode> call) {
			listeners.Add(call);
		}

		public void RemoveListener(Action<MediaPlayer, EventType, ErrorCode> call) {
			listeners.Remove(call);
		}

		public void Invoke(MediaPlayer mp, EventType et, ErrorCode code) {
			foreach (Action<MediaPlayer, EventType, ErrorCode> call in listeners.ToArray()) call(mp, et, code);
		}
	}
}

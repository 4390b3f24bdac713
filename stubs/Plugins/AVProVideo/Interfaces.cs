// Stand-in for AVPro Video's player interfaces (RenderHeads.Media.AVProVideo.IMediaControl, IMediaInfo).
namespace RenderHeads.Media.AVProVideo {
	public interface IMediaControl {
		void Play();
		void Pause();
		void Rewind();
		void SeekFast(float timeMs);
		float GetCurrentTimeMs();
		bool IsPlaying();
		bool IsPaused();
		void CloseVideo();
	}

	public interface IMediaInfo {
		float GetDurationMs();
	}

	/// <summary>
	/// Only None exists here, unlike AVPro Video's ErrorCode, which also has failure codes.
	/// </summary>
	public enum ErrorCode {
		None
	}
}

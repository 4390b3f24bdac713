/*
 * Handles player events for the MediaPlayer on the same object. A ready video plays only in the
 * three-screen mode and is closed in any other mode, and playback that finishes is stopped with
 * doStop.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;

public class sidemoviectrl : MonoBehaviour {

    MediaPlayer sideMediaPlayer;

    // Use this for initialization
    void Start () {
        sideMediaPlayer = GetComponent<MediaPlayer>();
        sideMediaPlayer.Events.AddListener(OnVideoEvent);
    }

    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                // Checked when the video becomes ready, so the mode must already be set by then.
                if(GameConfig.screenMode==GameConfig.ScreenMode.Three)
                    mp.Control.Play();
                else
                    mp.CloseVideo();
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                mp.doStop();
                break;
        }
    }

}

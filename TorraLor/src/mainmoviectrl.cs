/*
 * Handles player events for the MediaPlayer on the same object: it starts playback as soon as the
 * video is ready and calls doStop once it finishes.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;

public class mainmoviectrl : MonoBehaviour {

    private MediaPlayer frontMediaPlayer;
    // Use this for initialization
    void Start () {

        frontMediaPlayer = GetComponent<MediaPlayer>();
        // The listener is added in Start, so events raised before Start are not handled here.
        frontMediaPlayer.Events.AddListener(OnVideoEvent);
    }
	
    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                mp.Control.Play();
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                mp.doStop();
                break;
        }
    }
	
}

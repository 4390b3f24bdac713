/*
 * Lets a slider seek the tutorial video on the shared GameUI, using a length captured when the
 * player reports ready. Seeking only happens once the slider's target is more than 10 seconds from
 * the current playback time.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;

public class helpmoviectrl : MonoBehaviour
{
    public GameUI gameUI;
    public Slider us;
    float videolength;

    public void seek()
    {
        float xpos = us.value;
        // A slider value of 0 never seeks.
        if (xpos > 0)
        {
            float gapMs = Mathf.Abs(xpos * gameUI.mainGameUI.tutorialVideo.Info.GetDurationMs() - gameUI.mainGameUI.tutorialVideo.Control.GetCurrentTimeMs());
            if (gapMs > 10000)
            {
                gameUI.mainGameUI.tutorialVideo.Control.SeekFast(xpos * videolength);
            }
        }
    }

    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                mp.Control.Play();
                // Playback starts first and then jumps to the player's start time; the duration is
                // stored for seek.
                mp.Control.SeekFast(mp.starttime);
                videolength = mp.Info.GetDurationMs();
                break;
        }
    }

}

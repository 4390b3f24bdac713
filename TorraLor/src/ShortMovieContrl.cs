/*
 * Plays an install video on the MediaPlayer attached to the same object. On enable it opens
 * tutorial.mp4 from the game's install folder under persistent data. If that file is absent it
 * opens main.mp4, and if neither exists it plays nothing. OnVideoEvent starts playback once the
 * video is ready and rewinds it when it finishes. OnDisable closes the video.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using System.IO;
using UnityEngine.SceneManagement;
public class ShortMovieContrl : MonoBehaviour
{
    MediaPlayer frontMediaPlayer;

    void OnEnable()
    {
        frontMediaPlayer = GetComponent<MediaPlayer>();
        string tutorialPath = string.Empty;
        // The folder is keyed by Loading.gameMD5, giving
        // persistentDataPath/GameInstall/<gameMD5>/tutorial.mp4.
        tutorialPath = Application.persistentDataPath + "/GameInstall/" + Loading.gameMD5 + "/tutorial.mp4";

        string mainPath = Application.persistentDataPath + "/GameInstall/" + Loading.gameMD5 + "/main.mp4";

        if (File.Exists(tutorialPath))
        {
            // The listener is added only when a file is opened, yet OnDisable removes it in every
            // case.
            frontMediaPlayer.Events.AddListener(OnVideoEvent);
            frontMediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, tutorialPath, true);
        }
        else if (File.Exists(mainPath))
        {
            frontMediaPlayer.Events.AddListener(OnVideoEvent);
            frontMediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, mainPath, true);
        }

    }


    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                mp.Control.Play();
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                // Rewind only moves back to the start; nothing here calls Play again.
                mp.Control.Rewind();
                break;

        }
    }
    /// <summary>
    /// Closes the video and drops the listener so re-enabling opens it afresh.
    /// </summary>
    private void OnDisable()
    {
        frontMediaPlayer.CloseVideo();
        frontMediaPlayer.Events.RemoveListener(OnVideoEvent);
    }
}

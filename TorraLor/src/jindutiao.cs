/*
 * Drives the tutorial video's progress bar and time labels, and handles its keyboard controls.
 * Start subscribes to player events only when the video file exists; ReadyToPlay then starts
 * playback and stores the duration that seek uses. Update runs only while the video is playing or
 * paused: it moves the slider, handles the arrow, space and escape keys, and writes elapsed and
 * remaining times as mm:ss. Disabling the component closes the video.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;

public class jindutiao : MonoBehaviour {
    public GameUI gameUI;
    public Slider us;
    public Text nowtime;
    public Text remaintime;
    public Sprite[] PlayAndPauseSprites;
    float duration;
    public TaiChiTutorial pauseUI;
    public Button jiaoxuebutton;
    // Use this for initialization
    void Start()
    {
        if (System.IO.File.Exists(gameUI.mainGameUI.tutorialVideo.m_VideoPath))
        {
            gameUI.mainGameUI.tutorialVideo.Events.AddListener(OnVideoEvent);
        }
    }

    public void seek()
    {
        float xpos = us.value;
        if (xpos > 0)
        {
            float gapMs = Mathf.Abs(xpos * gameUI.mainGameUI.tutorialVideo.Info.GetDurationMs() - gameUI.mainGameUI.tutorialVideo.Control.GetCurrentTimeMs());
            // Targets within 100 ms are skipped; at slider 0.5 of a 120000 ms video the target is
            // 60000, so a current time of 59950 gives a gap of 50 and no seek.
            if (gapMs > 100)
            {
                gameUI.mainGameUI.tutorialVideo.Control.SeekFast(xpos * duration);
            }
        }
    }

    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                mp.Control.Play();
                duration = mp.Info.GetDurationMs();
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                // On finishing, the video rewinds to the start instead of stopping.
                mp.Control.Rewind();
                break;
        }
    }

    void Update()
    {
        if (gameUI.mainGameUI.tutorialVideo.Control.IsPlaying()||gameUI.mainGameUI.tutorialVideo.Control.IsPaused())
        {
            float nowtimefloat = gameUI.mainGameUI.tutorialVideo.Control.GetCurrentTimeMs();
            // The slider holds progress as a 0 to 1 fraction of the duration.
            us.value = nowtimefloat / gameUI.mainGameUI.tutorialVideo.Info.GetDurationMs();

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                //后退10秒
                if (nowtimefloat > 10000)
                {
                    gameUI.mainGameUI.tutorialVideo.Control.SeekFast(nowtimefloat - 10000);
                }
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                //快进30秒
                if ((nowtimefloat + 30000) < gameUI.mainGameUI.tutorialVideo.Info.GetDurationMs())
                {
                    gameUI.mainGameUI.tutorialVideo.Control.SeekFast(nowtimefloat + 30000);
                }
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                pausejiaoxue();
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                pauseUI.OnPauseShow();
            }


            // Example: 125000 ms gives nowmin 2 and nowsec 5, and the padding below turns that
            // into 02:05.
            int nowmin = (int)(nowtimefloat / 60000);
            int nowsec = (int)(nowtimefloat / 1000) - nowmin * 60;
            nowtime.text = (nowmin > 9 ? "" : "0") + nowmin + (nowsec > 9 ? ":" : ":0") + nowsec;

            // Milliseconds left; e.g. 95000 gives 01:35.
            int remainMs = (int)(gameUI.mainGameUI.tutorialVideo.Info.GetDurationMs() - nowtimefloat);

            int reaminmin = remainMs/ 60000;
            int remaimsec = remainMs/ 1000 - reaminmin * 60;
            remaintime.text = (reaminmin > 9 ? "" : "0") + reaminmin + (remaimsec > 9 ? ":" : ":0") + remaimsec;
        }
    }

    public void pausejiaoxue()
    {
        if (gameUI.mainGameUI.tutorialVideo.Control.IsPlaying())
        {
            gameUI.mainGameUI.tutorialVideo.Pause();
            // Sprite 1 is shown while paused and sprite 0 while playing.
            jiaoxuebutton.image.sprite = PlayAndPauseSprites[1];
        }
        else
        {
            gameUI.mainGameUI.tutorialVideo.Play();
            jiaoxuebutton.image.sprite = PlayAndPauseSprites[0];
        }
    }

    private void OnDisable()
    {
        // The Unity null check skips closing if the player object is gone.
        if (gameUI.mainGameUI.tutorialVideo)
        {
            gameUI.mainGameUI.tutorialVideo.Control.CloseVideo();
        }
    }

}

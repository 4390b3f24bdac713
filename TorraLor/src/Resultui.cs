/*
 * Fills a result screen and loads a captured GIF into an animated GIF player. On enable it shows
 * the paid panel and schedules a GIF load from persistent data. It then hides either the third
 * photo button or the GIF object, depending on two GameConfig flags. SetHistory writes score,
 * date, duration, calorie and a rank image. CommitButton only locks the commit button and changes
 * its text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using OldMoatGames;

public class ResultUI : MonoBehaviour
{
    public ResultPhotoButton[] photoButtons;
    public AnimatedGifPlayer gifPlayer;
    public Toggle gifUpload;
    public GameObject gifGameObject;
    public Text score;
    public RawImage rankTex;
    public Text date, time, calorie;
    public Texture2D[] rankTexs;
    public GameObject paid;
    public Button commit;
    public Text commitText;
    void OnEnable()
    {
        paid.SetActive(true);
        // The first load attempt runs one second after enabling; each load error then calls
        // TryLoadGif again, which restarts the delayed load.
        Invoke("TryLoadGif", 1f);
        // Removed first, so re-enabling keeps one retry handler.
        gifPlayer.OnLoadError -= TryLoadGif;
        gifPlayer.OnLoadError += TryLoadGif;
        // The GIF is kept only when both flags are set, and then the third photo button is hidden,
        // so photoButtons needs at least three entries.
        if (GameConfig.usegif && GameConfig.enableUseGif)
        {
            photoButtons[2].gameObject.SetActive(false);
        }
        else
        {
            gifGameObject.SetActive(false);
        }
        if (GameConfig.enableKeboard)
        {
            commit.Select();
        }
    }

    void TryLoadGif()
    {
        StartCoroutine(DoTryLoadGif());
    }
    IEnumerator DoTryLoadGif()
    {
        // The short delay lets each retry start a frame or more after the error that triggered it.
        yield return new WaitForSeconds(0.1f);
        gifPlayer.FileName = "GifCapture.gif";
        gifPlayer.Path = GifPath.PersistentDataPath;
        Debug.Log("GIFPath" + gifPlayer.Path);
        gifPlayer.Init();
        gifPlayer.AutoPlay = true;
    }

    Texture2D getRankTex(string r)
    {
        // Matches case-insensitively on texture names and falls back to the first texture when
        // none match, so rankTexs must not be empty.
        foreach (Texture2D t in rankTexs)
        {
            if (t.name.ToUpper() == r.ToUpper()) return t;
        }
        return rankTexs[0];
    }
    public void SetHistory(int idx, bool show, string date, string level, int time, MotionSegment.Result rank, int calorie, int score)
    {
        // Only index -1 writes the fields; any other index leaves the screen unchanged.
        if (idx == -1)
        {
            this.score.text = score.ToString();
            this.date.text = date;
            // Seconds become mm:ss, e.g. 125 gives 2 and 5, shown as 02:05.
            this.time.text = string.Format("{0:d2}:{1:d2}", time / 60, time % 60);
            this.calorie.text = calorie.ToString();
            rankTex.texture = getRankTex(level);
        }
    }
    public void CommitButton()
    {
        commit.interactable = false;
        commitText.text = "上传中";
    }
}

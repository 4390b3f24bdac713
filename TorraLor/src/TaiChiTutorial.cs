/*
 * Runs the tutorial step of a logical flow. Start reads the tutorial and training video paths from
 * the current package and shows the game name. It hides the pause menu's start button when there
 * is no training video. In Tutorial mode it opens the tutorial video; in Train mode it moves
 * straight to the next flow step, and both modes send an analytics record tagged 1 or 2. The pause
 * handlers pause and resume the tutorial video, and OnGoNext switches to Train mode. OnBackLobby
 * starts a watched-video result commit and loads the Main scene.
 */
using UnityEngine;
using System.Collections;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class TaiChiTutorial : LogicalFlowAction
{
    public GameObject tutorialUI;
    public MainGameUI mainUI;

    string tutorialVideoPath;
    string forntVideoPath;

    public GameObject pauseUI;
    public Button pauseStartGame;
    public Text gameNameText;

    public RectTransform pauseBg;
    void Start()
    {
        tutorialVideoPath = GameStart.currPackage.tutorial.front;
        forntVideoPath = GameStart.currPackage.training.front;

        var game = GameManager.GetGameInfo(Loading.loadGameCode);
        gameNameText.text = game.name;

        // Without a training video, the start button is disabled and hidden and the pause
        // background shrinks to 860 by 244.
        if (string.IsNullOrEmpty(forntVideoPath))
        {
            pauseStartGame.interactable = false;
            pauseStartGame.gameObject.SetActive(false);
            pauseBg.sizeDelta = new Vector2(860, 244);
        }

        if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
        {
            playTutorial();

            ActionAnalyses.instance.UploadData(Loading.myGameCode, 1, string.Empty);
        }
        else if (GameMode.gameMode == GameMode.GameModeType.Train)
        {
            GoNext();

            ActionAnalyses.instance.UploadData(Loading.myGameCode, 2, string.Empty);
        }
    }

    void playTutorial()
    {
        tutorialUI.SetActive(true);

        // With an empty path the tutorial UI still appears but no video opens; the pause handlers
        // check the same length before touching the player.
        if (tutorialVideoPath.Length > 0)
        {
            mainUI.tutorialVideo.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, tutorialVideoPath, false);
        }
    }


    public void OnPauseShow()
    {
        pauseUI.SetActive(true);

        // Gives EventSystem focus to the Button on the first child's first child, so pauseUI must
        // have that hierarchy.
        pauseUI.transform.GetChild(0).GetChild(0).GetComponent<Button>().Select();

        if (tutorialVideoPath.Length > 0)
        {
            mainUI.tutorialVideo.Pause();
        }
    }
    public void OnPauseHide()
    {
        pauseUI.SetActive(false);
        if (tutorialVideoPath.Length > 0)
        {
            mainUI.tutorialVideo.Play();
        }
    }
    public void OnBackLobby()
    {
        // StartCoroutine fails on an inactive object, hence the check; the coroutine runs up to
        // its first yield before the scene load is requested.
        if (isActiveAndEnabled) StartCoroutine(doSimpleCommit());
        SceneManager.LoadScene("Main");
    }

    public void OnGoNext()
    {
        // The mode is set before GoNext so anything reading GameMode.gameMode during that step
        // sees Train.
        GameMode.gameMode = GameMode.GameModeType.Train;
        tutorialUI.SetActive(false);
        GoNext();
        pauseUI.SetActive(false);
    }

    IEnumerator doSimpleCommit()
    {
        string tokens = BrarezaSetting.currUser.token;
        string gameName = "A2";
        string evtID = string.Empty;
        // Whole minutes watched, e.g. 150000 ms gives 2; the timeStr below adds the seconds.
        int gameTime = (int)mainUI.tutorialVideo.Control.GetCurrentTimeMs() / 60000;
        var g = GameManager.GetGameInfo(Loading.loadGameCode);
        // The initial "A2" is always replaced by the game's code.
        gameName = g.code;
        string gamecode = g.code;
        System.DateTime n = System.DateTime.Now;
        string prefix = "AM";
        int hour = n.Hour;
        // Converts to 12-hour time: 0 gives 12 AM, 12 gives 12 PM, 15 gives 3 PM.
        if (hour == 0)
        {
            hour = 12;
            prefix = "AM";
        }
        else if (hour == 12)
        {
            prefix = "PM";
        }
        else if (hour > 12)
        {
            hour -= 12;
            prefix = "PM";
        }
        // This one timestamp serves as playDateTime and as key, and it appears twice in the
        // signature.
        string now = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2} {6}", n.Year, n.Month, n.Day, hour, n.Minute, n.Second, prefix);

        // The seconds part comes from the same playback position, e.g. 150000 ms gives 150 s, then
        // 30 after % 60, paired with 2 minutes.
        string timeStr = string.Format("{0:d}分{1:d}秒", gameTime, (int)mainUI.tutorialVideo.Control.GetCurrentTimeMs() / 1000 % 60);
        string remark = string.Format("认真的观看了{0}教学视频，马上又要跃跃欲试去拿个高分啦", gameName);

        // Score and calorie are zero and isWatchVideo is true. The sign is computed over "0",
        // gameTime, "0", the timestamp twice, the game code and the token.
        GameResult r = new GameResult
        {
            user = BrarezaSetting.currUser.username,
            playDateTime = now,
            gameName = gameName,
            gameTime = gameTime,
            gameScore = 0,
            calorie = 0,
            key = now,
            isWatchVideo = true,
            token = tokens,
            eventID = evtID,
            sign = ResultCommiter.signParam("0", gameTime.ToString(), "0", now, now, gameName, tokens)

        };

        // Waits until the end of the frame before queuing the result with ResultCommiter.
        yield return new WaitForEndOfFrame();
        ResultCommiter.instance.AddResult(r);
    }

}

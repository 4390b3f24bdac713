/*
 * Tutorial state of the game flow. In tutorial mode it reports a start event and shows the
 * tutorial UI and the game name; otherwise it moves straight on through Quit. Return, Escape or
 * joystick buttons 6 and 7 open a pause panel whose start button either leaves the tutorial or,
 * when the game needs a newer client, offers a client download. BackToLobby loads Main and queues
 * a zero-score result marked as a watched video.
 */
using UnityEngine;
using System.Collections;
using QUARORIOUtils;

public class Tutorial : LogicalFlowAction
{
    public static Tutorial instance = null;
    public QUARORIO_GAME1.soundControl soundControl;

    public GameObject TutorialUI;
    public UnityEngine.UI.Text gameNameText;
    public CanvasGroup ExerciseMask;

    /// <summary>
    /// Set on construction, so instance refers to the most recently constructed Tutorial.
    /// </summary>
    Tutorial()
    {
        instance = this;
    }

    private bool isQuiting;
    public GameObject PauseUI;
    public RenderHeads.Media.AVProVideo.MediaPlayer tutorialVideo;
    public UnityEngine.UI.Button StartGame;
    public override void OnEnter()
    {
        if (ExerciseMask)
        {
            ExerciseMask.alpha = 0;
        }
        base.OnEnter();
        if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
        {
            ActionAnalyses.instance.UploadData(Loading.myGameCode, 1);
            Show();
            DownloadableGame gameInfo = GameManager.GetGameInfo(Loading.loadGameCode);
            gameNameText.text = gameInfo.name;
        }
        else
        {
            Hide();
        }
    }

    public void Show()
    {
        isQuiting = false;
        TutorialUI.SetActive(true);
    }

    public void Hide()
    {
        Quit();
    }

    /// <summary>
    /// Both Hide and the start button leave through Quit: it advances the flow, destroys the
    /// tutorial UI and reports event code 2, the counterpart of the code 1 sent in OnEnter.
    /// </summary>
    public void Quit()
    {
        GoNext();
        Destroy(TutorialUI);
        ActionAnalyses.instance.UploadData(Loading.myGameCode, 2);
    }
    void Update()
    {
        if (!soundControl)
        {
            return;
        }
        bool pauseInput = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button7) || Input.GetKeyDown(KeyCode.Joystick1Button6);
        if (pauseInput)
        {
            PauseShow();
        }
    }

    public void PauseHide()
    {
        PauseUI.gameObject.SetActive(false);
        tutorialVideo.Control.Play();
    }

    public void PauseShow()
    {
        PauseUI.gameObject.SetActive(true);
        // Listeners are cleared first so that repeated pauses do not stack handlers on the start
        // button.
        StartGame.onClick.RemoveAllListeners();
        // A local game version no higher than the client's current version may start directly; a
        // newer one needs a client update first.
        if (Loading.gameLocalVersion <= BrarezaSetting.CurrentVesion)
        {
            StartGame.onClick.AddListener(Quit);
        }
        else
        {
            StartGame.onClick.AddListener(CheckUpdateClient);
        }
        if (GameConfig.enableKeboard)
        {
            PauseUI.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Button>().Select();
        }
        tutorialVideo.Control.Pause();
    }
    void CheckUpdateClient()
    {
        PauseUI.gameObject.SetActive(false);
        // Choosing not to download brings the pause panel back.
        MessageBox.instance.ShowOkCancel("运行本游戏需要客户端新版本\n是否下载新版客户端", "好的", "暂不下载"
        ,new MessageBox.ClickHandler(DoUpdateClient)
        ,() => { PauseUI.gameObject.SetActive(true);});
    }

    void DoUpdateClient()
    {
        UpdateClient.Instance.DownloadNewVersion();
    }

    public void BackToLobby()
    {
        // StartCoroutine needs an active, enabled component, so the result is queued only when
        // that holds; the level load happens either way.
        if (isActiveAndEnabled)
            StartCoroutine(doSimpleCommit());
        Loading.LoadLevel("Main");
    }
    IEnumerator doSimpleCommit()
    {
        string tokens = BrarezaSetting.currUser.token;
        string gameName = "A2";
        string evtID = string.Empty;
        // The video position in milliseconds is truncated and then integer-divided into whole
        // minutes: 90000 ms gives 1.
        int gameTime = (int)tutorialVideo.Control.GetCurrentTimeMs() / 60000;

        DownloadableGame g = GameManager.GetGameInfo(Loading.loadGameCode);
        gameName = g.code;
        System.DateTime t = System.DateTime.Now;

        string prefix = "AM";

        // Same 12-hour AM/PM conversion as the other result commits: 0 becomes 12 AM, 13 becomes 1
        // PM.
        int hour = t.Hour;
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
        string now = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2} {6}", t.Year, t.Month, t.Day, hour, t.Minute, t.Second, prefix);
        string remark = string.Format("认真的观看了{0}教学视频，马上又要跃跃欲试去拿个高分啦", gameName);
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
            sign = ResultCommiter.signParam("0", gameTime.ToString(), "0", now, now, gameName, tokens),
        };
        yield return new WaitForEndOfFrame();
        ResultCommiter.instance.AddResult(r);
    }
}

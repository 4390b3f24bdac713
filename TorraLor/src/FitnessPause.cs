/*
 * Pause state of the fitness game's flow. Entering it freezes time with Time.timeScale 0, shows a
 * two-button box wired to Exit and Resume, and fires any one-shot onPause message. Leaving it
 * restores time, fires any onResume message and, when play was the previous state, tells the game
 * it is back. Exit instead quits to the Main level and queues a zero-score result for the time
 * played.
 */
using UnityEngine;
using System.Collections;

public class FitnessPause : LogicalFlowAction
{
    public static FitnessPause instance;
    public GameObject pauseUI;
    PlayMakerFSM fsm;

    /// <summary>
    /// One-shot hooks: a caller sets a target and a method name, which are sent once through
    /// SendMessage and then cleared.
    /// </summary>
    public static GameObject onPause;
    public static string onPauseMessage;
    public static GameObject onResume;
    public static string onResumeMessage;

    FitnessPause()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public UIPanel Levelup;

    private string prevStateName = string.Empty;
    public override void OnEnter()
    {
        base.OnEnter();
        // Read on entry so OnExit knows whether the pause interrupted the Gaming state.
        prevStateName = FitnessGameLogical.instance.GetPrveFSMState();
        MessageBox.instance.ShowOkCancel("暂停", "返回大厅", "继续游戏", new MessageBox.ClickHandler(this.Exit), new MessageBox.ClickHandler(this.Resume));
        if (onPause)
        {
            onPause.SendMessage(onPauseMessage, SendMessageOptions.DontRequireReceiver);
            onPause = null;
        }
        Time.timeScale = 0;
        fsm = GetComponent<PlayMakerFSM>();
        fsm.SendEvent("Next");
        Levelup.alpha = 0;
    }

    public override void OnExit()
    {
        base.OnExit();
        Time.timeScale = 1;
        if (onResume)
        {
            onResume.SendMessage(onResumeMessage, SendMessageOptions.DontRequireReceiver);
            onResume = null;
        }
        // Quitting to the lobby (Exit sets isQuiting) does not tell the game play has resumed.
        if (prevStateName == "Gaming" && isQuiting == false)
        {
            if (FitnessGameLogical.instance.receiveUIEventObject)
            {
                FitnessGameLogical.instance.receiveUIEventObject.return_to_game();
            }
        }
    }
    public bool IsPause()
    {
        return fsmTarget.ActiveStateName == "Pause";
    }
    public void Resume()
    {
        FitnessGameLogical.instance.Resume();

        Levelup.alpha = 1;
    }

    public void ShowPause()
    {
        if (QUARORIO_GAME1.soundControl.instance)
        {
            QUARORIO_GAME1.soundControl.instance.PauseBGM();
        }
        startTime = Time.realtimeSinceStartup;
        Levelup.alpha = 0;
        pauseUI.SetActive(true);
        fsm = GetComponent<PlayMakerFSM>();
        fsm.SendEvent("Next");
    }
    /// <summary>
    /// Polled while paused: Escape advances the calling flow action.
    /// </summary>
    public void CheckESC()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            currentCaller.GoNext();
        }
    }

    public void ClosePause()
    {
        startTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Restores the background music paused in ShowPause before resuming the game.
    /// </summary>
    public void GoWait()
    {
        if (QUARORIO_GAME1.soundControl.instance)
        {
            QUARORIO_GAME1.soundControl.instance.ResumeBGM();
        }
        FitnessGameLogical.instance.Resume();
        currentCaller.GoNext();
    }

    float startTime;
    bool isQuiting;
    UIWidget[] widgets;

    /// <summary>
    /// isQuiting is set before anything else so OnExit, whenever it runs, skips the return_to_game
    /// call.
    /// </summary>
    public void Exit()
    {
        isQuiting = true;
        GoNext();
        TortaLinManager.instance.webCamera.currentState = TortaLinCamera.State.NC_CLOSE;
        StartCoroutine(doSimpleCommit());
        Loading.LoadLevel("Main");
    }
    IEnumerator doSimpleCommit()
    {
        string tokens = BrarezaSetting.currUser.token;
        string gameName = "A2";
        string evtID = string.Empty;
        // The cast binds before the division, so seconds are truncated and then divided as
        // integers: 125.7 seconds gives 125 / 60 = 2 minutes.
        int gameTime = (int)FitnessGaming.instance.currTime / 60;

        DownloadableGame g = GameManager.GetGameInfo(Loading.loadGameCode);
        gameName = g.code;
        System.DateTime t = System.DateTime.Now;

        string prefix = "AM";

        // 12-hour clock: hour 0 becomes 12 AM, 12 stays 12 PM, 13 becomes 1 PM. The formatted
        // string serves as both playDateTime and key, and it is signed with a zero score and a
        // zero calorie count.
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
        GameResult r = new GameResult
        {
            user = BrarezaSetting.currUser.username,
            playDateTime = now,
            gameName = gameName,
            gameTime = gameTime,
            gameScore = 0,
            calorie = 0,
            key = now,
            isWatchVideo = false,
            token = tokens,
            eventID = evtID,
            sign = ResultCommiter.signParam("0", gameTime.ToString(), "0", now, now, gameName, tokens),
        };
        yield return new WaitForEndOfFrame();
        ResultCommiter.instance.AddResult(r);
    }
}

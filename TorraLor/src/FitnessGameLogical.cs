/*
 * Acts as the per-session controller of a fitness game through a PlayMaker FSM reached via a
 * static instance. It sends named events to the FSM and lets pausing start only one second after
 * the component is enabled. Score, progress, level and screenshot calls are passed to
 * FitnessGaming.instance, and right-hand hint calls to AdjustRight. On start it waits a second,
 * notifies the optional receiveUIEvent object and sends "Next". It can redirect every camera
 * except the final camera into a full-screen render texture and turns that texture off again on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using QUARORIO_GAME1.uiControl;
using QUARORIO_GAME1;

//run every fitness game
public class FitnessGameLogical : MonoBehaviour
{
    public GameObject CommonGUI;
    public static string exerciseMode = string.Empty;
    //singleton instance
    public static FitnessGameLogical instance;
    public PlayMakerFSM fsm;

    //for score ================
    public Dictionary<string, Hashtable> gameResult = new Dictionary<string, Hashtable>();

    //for ui ===============
    public Text GifWaterText;
    public Camera gifCamera;

    //add user profil image
    public RawImage profildImage;

    public bool test = false;
    public UISprite[] points;

    public ScoreType scoreType;
    public LevelType levelType;
    public LevelMode levelMode;
    public TimingType timingType;
    public AddMode addMode;
    public bool useRenderTexture = false;
    public RenderTexture renderTex;
    public UIRoot finalCamRoot;
    public UICamera finalCam;
    public UITexture finalFrame;

    //for game play==
    public bool canPause = false;
    /// <summary>
    /// Set by Pause and cleared by Resume. The adjust steps' OnExit methods check it to tell a
    /// pause apart from a real exit.
    /// </summary>
    public bool isDoPauseNow;
    int gameLevel;

    //紀錄遊戲當前分數與熱量
    public int gameCalorie;
    public int gameScore;

    public AdjustRight adjustRight;

    private FitnessGameLogical()
    {
        instance = this;
    }
    //以下是與FMS做端對端的溝通
    public void SendFSMEvent(string evt)
    {
        fsm.SendEvent(evt);
    }
    public string GetPrveFSMState()
    {
        return fsm.Fsm.PreviousActiveState.Name;
    }
    void enablePause()
    {
        canPause = true;
    }

    void OnEnable()
    {
        canPause = false;
        useRenderTexture = false;
        fsm = GetComponent<PlayMakerFSM>();
        // canPause turns true one second after enabling, so Escape presses in that first second
        // have no effect.
        Invoke("enablePause", 1f);
        GifWater();

        // The profile picture is replaced only when the current user has a head image.
        if (BrarezaSetting.currUser.data.headImage != null)
        {
            profildImage.texture = BrarezaSetting.currUser.data.headImage;
        }
        
        
    }
    void Start()
    {
        goNext();

    }

    void OnDisable()
    {
        canPause = false;
    }

    public receiveUIEvent receiveUIEventObject
    {
        get
        {
            // Searches the scene by name on every access and returns null when the object is
            // missing. CallGame reads it twice, so it searches twice.
            GameObject eventObject = GameObject.Find("receiveUIEvent");
            if (!eventObject)
                return null;
            return eventObject.GetComponent<receiveUIEvent>();
        }
    }
    void Update()
    {
        // Debug builds and the editor let R jump to the result and T advance the flow.
        if (Debug.isDebugBuild || Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                SendFSMEvent("GoResult");
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                SendFSMEvent("Next");
            }
        }

        // Ticking test in the inspector runs InitGame once and then clears the flag.
        if (test)
        {
            InitGame();
            test = false;
        }
    }
    void InitUI()
    {

    }

    public void GetGameResult()
    {
        {
            string today = string.Format("{0:D4}-{1:D2}-{2:D2}", (111), (222), (333));

            Dictionary<string, int> highScoreInDay = new Dictionary<string, int>();
            FindHighScoreInDay(null, highScoreInDay, today, Loading.myGameCode);
            List<string> keyList = new List<string>((highScoreInDay.Keys as ICollection<string>));

            //所有highScoreInDay裡有的key要用降序排列
            keyList.Sort();
            keyList.Reverse();
        }

    }
    /// <summary>
    /// Keeps the highest score per day for records of the given game. Records dated today are
    /// skipped, so today's entry stays 0. Example: two records from the same earlier day scoring 40
    /// and 70 leave 70 for that day.
    /// </summary>
    static void FindHighScoreInDay(ArrayList records, Dictionary<string, int> highScoreInDay, string today, string gameName)
    {
        // 在現有記錄找出以每天為開始的最高分數
        highScoreInDay[today] = 0; // 防止沒有當天的記錄        
        if (records == null)
        {
            return;
        }
        foreach (Hashtable m in records)
        {
            //game是一個hashtable，而且是在game的hashtable中才抓出"code"的訊息。
            //對應的參數內容如下
            //m[game][code]="fitness_lab"，而且題目code必須跟game code一致
            Hashtable gameCodetb = m["game"] as Hashtable;
            // If "game" is not a Hashtable, the as cast gives null and indexing it throws.
            string gamecode = gameCodetb["code"] as string;
            if (gamecode != gameName)
            {
                continue;
            }

            //recordDate應該要印出 2016-03-24
            string recordDate = m["created_at"].ToString().Substring(0, 10);

            // int.Parse throws when a score is not a plain integer.
            int score = int.Parse(m["score"].ToString());

            if (recordDate == today)
            {
                continue;
            }

            if (highScoreInDay.ContainsKey(recordDate))
            {
                if (score > highScoreInDay[recordDate])
                {
                    highScoreInDay[recordDate] = score;
                }
            }
            else
            {
                highScoreInDay[recordDate] = score;
            }
        }
    }

    /// <summary>
    /// Maps a score to a letter and an optional plus or minus mark in bands of 500. Example: 9200
    /// gives A with no mark, 8700 gives A−, 10000 and above gives the top sprite with no mark, and
    /// anything below 6000 gives C−.
    /// </summary>
    void setScoreRanking(UISprite abc, UISprite mark, int score)
    {
        if (score >= 10000)
        {
            abc.spriteName = "score-Sb";
            mark.enabled = false;
        }
        else if (score >= 9500)
        {
            abc.spriteName = "score-A";
            mark.enabled = true;
            mark.spriteName = "score-+";
        }
        else if (score >= 9000)
        {
            abc.spriteName = "score-A";
            mark.enabled = false;
        }
        else if (score >= 8500)
        {
            abc.spriteName = "score-A";
            mark.enabled = true;
            mark.spriteName = "score--";
        }
        else if (score >= 8000)
        {
            abc.spriteName = "score-B";
            mark.enabled = true;
            mark.spriteName = "score-+";
        }
        else if (score >= 7500)
        {
            abc.spriteName = "score-B";
            mark.enabled = false;
        }
        else if (score >= 7000)
        {
            abc.spriteName = "score-B";
            mark.enabled = true;
            mark.spriteName = "score--";
        }
        else if (score >= 6500)
        {
            abc.spriteName = "score-C";
            mark.enabled = true;
            mark.spriteName = "score-+";
        }
        else if (score >= 6000)
        {
            abc.spriteName = "score-C";
            mark.enabled = false;
        }
        else
        {
            abc.spriteName = "score-C";
            mark.enabled = true;
            mark.spriteName = "score--";
        }
    }

    public void InitGame()
    {
    }
    void OnDestroy()
    {
        // Releases the render texture and detaches every camera except finalCam, so those cameras
        // draw to the screen again.
        if (useRenderTexture && renderTex)
        {
            RenderTexture.active = null;
            Destroy(renderTex);
            renderTex = null;
            foreach (Camera cam in FindObjectsOfType<Camera>())
            {
                if (cam != finalCam.GetComponent<Camera>())
                {
                    cam.targetTexture = null;
                }
            }
        }
        instance = null;
    }

    /// <summary>
    /// Creates a screen-sized texture cleared to black, sizes the final frame to it, then points
    /// every other camera at it, waiting for end of frame between steps. finalCamRoot is shown only
    /// in render-texture mode, and action runs last.
    /// </summary>
    IEnumerator doInitCamera(System.Action action)
    {
        if (useRenderTexture)
        {
            Debug.Log("doInitCamera");
            if (!renderTex)
            {
                renderTex = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
                renderTex.name = "FinalFrame";
                renderTex.Create();
                renderTex.DiscardContents();
                RenderTexture.active = renderTex;
                GL.Clear(true, true, new Color(0, 0, 0, 1));
                RenderTexture.active = null;
            }
            yield return new WaitForEndOfFrame();

            finalCamRoot.maximumHeight = finalCamRoot.minimumHeight = Screen.height;
            finalFrame.mainTexture = renderTex;
            finalFrame.width = Screen.width;
            finalFrame.height = Screen.height;
            yield return new WaitForEndOfFrame();

            foreach (Camera cam in FindObjectsOfType<Camera>())
            {
                if (cam != finalCam.GetComponent<Camera>())
                {
                    cam.targetTexture = renderTex;
                }
            }
        }
        yield return new WaitForEndOfFrame();
        finalCamRoot.gameObject.SetActive(useRenderTexture);
        if (action != null)
        {
            action();
        }
    }
    public void InitCamera(System.Action action)
    {
        StartCoroutine(doInitCamera(action));
    }
    public void StartGame()
    {
        // The camera setup finishes first, and then goNext resets level and score and starts the
        // game.
        InitCamera(goNext);
    }
    void goNext()
    {
        gameLevel = 0;
        gameScore = 0;
        StartCoroutine(CallGame());
    }

    IEnumerator CallGame()
    {
        // A one-second delay comes before notifying the UI receiver and sending "Next".
        yield return new WaitForSeconds(1);
        if (receiveUIEventObject)
        {
            receiveUIEventObject.call_game();
        }
        SendFSMEvent("Next");
    }

    public void TimeStart()
    {

    }
    public void Pause()
    {

        // A pause needs canPause and no pause already running, so repeated Escape presses send one
        // Pause event.
        if (canPause)
        {
            if (isDoPauseNow == false)
            {
                isDoPauseNow = true;
                SendFSMEvent("Pause");
            }
        }
    }
    public void Resume()
    {
        if (isDoPauseNow == true)
        {
            isDoPauseNow = false;
            // Returns the FSM to the state it was in before the Pause event.
            fsm.Fsm.GotoPreviousState();
        }
    }

    public void SetGameTime(float time, TimingType timeType)
    {

        FitnessGaming.instance.SetGameTime(time, timeType);
        // The displayed level is set to 1, but the gameLevel counter used by ShowLevelUp is reset
        // only in goNext.
        FitnessGaming.instance.SetLevel(1);

    }

    public void ShowLevelUp()
    {
        // The counter is incremented first, so the first level-up after goNext shows level 1.
        gameLevel++;
        FitnessGaming.instance.ShowLevelUp(gameLevel);
    }

    public void ScreenShot()
    {
        FitnessGaming.instance.ScreenShot();
    }

    public void changeFillAmountWithSpeed(float amount, float speed)
    {
        FitnessGaming.instance.TweenProgressBar(amount, speed);
    }

    public void changeColorAndScore(int score)
    {
        gameScore = score;
        FitnessGaming.instance.SetScore(gameScore, true);
    }

    public void changeFillAmount(float ff)
    {
        FitnessGaming.instance.TweenProgressBar(ff);
    }
    public void changeFillAmount(float f, float t)
    {
        FitnessGaming.instance.TweenProgressBar(f, t);
    }
    public void changeColor()
    {
        FitnessGaming.instance.TweenRedBackground();
    }
    public void changeColorAndScore(float toRedTime, float redWaitBlueTime, float toBlueTime, int score)
    {
        changeColorAndScore(score);
        gameScore = score;
    }
    public void changeColor(float toRedTime, float redWaitBlueTime, float toBlueTime)
    {
        changeColor();
    }
    public void ClearFillAmount()
    {
        FitnessGaming.instance.ClearProgressBar();
    }
    public void SetScore(int score)
    {
        gameScore = score;
        // Unlike changeColorAndScore, this passes false as SetScore's second argument.
        FitnessGaming.instance.SetScore(gameScore, false);
    }
    public void QuitGame()
    {
        // Closes the webcam and sets the state that FitnessMain enters next to the lobby.
        TortaLinManager.instance.webCamera.currentState = TortaLinCamera.State.NC_CLOSE;
        FitnessMain.startStateEvent = "LobbyMain";
    }
    /// <summary>
    /// These wrappers let the FSM reach AdjustRight's hint methods through this singleton.
    /// </summary>
    public void updateRight()
    {
        adjustRight.updateRight();
    }
    public void disappearRight()
    {
        adjustRight.disappearRight();
    }
    public void endDisappearRight()
    {
        adjustRight.endDisappearRight();
    }
    void GifWater()
    {
        DownloadableGame game = GameManager.GetGameInfo(Loading.loadGameCode);
        string gameName = game.name;
        DateTime now = DateTime.Now;
        // The watermark combines the game's display name with today's year, month and day.
        GifWaterText.text = string.Format("运动吧认证：{0}  {1:d}年{2:d}月{3:d}日", gameName, now.Year, now.Month, now.Day);
        if (Loading.nextLevel == "Exercise")
            gifCamera.rect = new Rect(0f, 0f, 1f, 1f);
        else
        {
            // Outside Exercise, the GIF camera covers a 4:3 region from the left edge. Example: at
            // 1920×1080 the width is 1080 × 1.333 / 1920 ≈ 0.75 of the screen.
            gifCamera.rect = new Rect(0f, 0f, (Screen.height * 1.333f) / Screen.width, 1f);
        }
        Debug.Log("Height:" + Screen.height + "Width:" + Screen.width);

    }
}

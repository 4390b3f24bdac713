/*
 * Drives a running session frame by frame. Each update reads the playback time of the video for
 * the current mode. In Train mode it feeds that time to the motion detector, then updates the
 * similarity percentage, remaining time, segment progress and the similarity bar for the
 * configured check level. It also triggers screenshots at the takeShotTime marks. Detector events
 * subscribed in Awake show tips, toggle the camera mask and record the last scored segment. Help
 * pauses training and plays that segment's tutorial excerpt. GoGame sets a flag that OnUpdate
 * turns into a delayed doGoGame, which resumes training or falls back to GameStart.Restart.
 */
using System;
using UnityEngine;
using System.Collections;
using privodex.fenvitix.fs;

public class Gaming : LogicalFlowAction
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static Gaming instance;
    public GameUI gameUI;
    public GameStart gameStart;
    public MotionDetector detector;
    public Record record;
    /// <summary>
    /// Seconds of front-video time. GameStart.Restart overwrites these, and TakeShot reads all
    /// three entries.
    /// </summary>
    public float[] takeShotTime = { 10, 14, 20 };
    public int currTakeShotIndex = 0;
    private int lastTime = 0;
    public float gametime = 0f;
    /// <summary>
    /// Set once the GIF recording starts; this class never clears it, so recording starts at most
    /// once per component.
    /// </summary>
    private bool gifRecordStarted = false;
    /// <summary>
    /// Throttles tips: while false, onNeedMotion and onNeedStop do nothing, and restoreEnableTip
    /// sets it back 2.5 s after a tip is shown.
    /// </summary>
    private bool enabeTip = true;
    /// <summary>
    /// The segment most recently reported by onNewFrame. doHelp uses it to choose the tutorial
    /// excerpt and doGoGame uses it for the resume point.
    /// </summary>
    private MotionSegment lastSegment;

    /// <summary>
    /// Set by GoGame and handled at the start of the next OnUpdate.
    /// </summary>
    private bool needGoGame;


    void Update()
    {
		// In debug builds, the E key ends the session immediately through OnStop.
		if (Input.GetKeyDown(KeyCode.E) && Debug.isDebugBuild )
        {
			OnStop();
        }

    }

    void Awake()
    {
        instance = this;
        // The handlers are bound for the component's lifetime rather than per flow state, and are
        // removed in OnDestroy.
        detector.onFrameChange += onNewFrame;
        detector.onNeedMotion += onNeedMotion;
        detector.onNeedStop += onNeedStop;
    }

    void OnDestroy()
    {
        detector.onFrameChange -= onNewFrame;
        detector.onNeedMotion -= onNeedMotion;
        detector.onNeedStop -= onNeedStop;
        instance = null;
    }

    void Start()
    {

    }

    public override void OnUpdate()
    {
        if (needGoGame)
        {
            needGoGame = false;
            // That frame returns early, skipping the UI updates and TakeShot; the switch back to
            // the game happens 0.1 s later.
            Invoke("doGoGame", 0.1f);
            return;
        }
        float time = 0f;
        if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
        {
            // Remaining seconds are duration minus position, for example (90000 - 30000) / 1000 =
            // 60; gametime holds the elapsed seconds.
            time = (gameUI.mainGameUI.tutorialVideo.Info.GetDurationMs()-gameUI.mainGameUI.tutorialVideo.Control.GetCurrentTimeMs()) / 1000f;
             gametime = gameUI.mainGameUI.tutorialVideo.Control.GetCurrentTimeMs() / 1000f;
        }
        else if (GameMode.gameMode == GameMode.GameModeType.Train)
        {
            time = (gameUI.mainGameUI.frontVideo.Info.GetDurationMs() - gameUI.mainGameUI.frontVideo.Control.GetCurrentTimeMs()) / 1000f;
            gametime = gameUI.mainGameUI.frontVideo.Control.GetCurrentTimeMs() / 1000f;
        }
        else if (GameMode.gameMode == GameMode.GameModeType.Help)
        {
            time = (gameUI.mainGameUI.helpVideo.Info.GetDurationMs() - gameUI.mainGameUI.helpVideo.Control.GetCurrentTimeMs()) / 1000f;
             gametime = gameUI.mainGameUI.helpVideo.Control.GetCurrentTimeMs() / 1000f;

        }

        float t = gametime;

        if (GameMode.gameMode == GameMode.GameModeType.Train)
        {
            // Turns on the indicator for the configured level: index 0 is High, 1 is Normal and 2
            // is Low. Other indicators are not turned off here.
            if(GameConfig.motionCheck==GameConfig.MotionCheck.High)
                gameUI.mainGameUI.currentTrainLayout.SimilarRightGameObject[0].SetActive(true);
            if (GameConfig.motionCheck == GameConfig.MotionCheck.Normal)
                gameUI.mainGameUI.currentTrainLayout.SimilarRightGameObject[1].SetActive(true);
            if (GameConfig.motionCheck == GameConfig.MotionCheck.Low)
                gameUI.mainGameUI.currentTrainLayout.SimilarRightGameObject[2].SetActive(true);

            detector.UpdateMotion(t, Time.smoothDeltaTime);//2017.7.5 update()会被FREEZE掉，影响到detector的UpdateMotion

            // Shows 0% when checking is off or the game is unpaid; D2 pads single digits, so 7
            // becomes "07".
            gameUI.mainGameUI.currentTrainLayout.similar.text = string.Format("{0:D2}%", GameConfig.motionCheck != GameConfig.MotionCheck.None && gameStart.IsGamePaid() ? (int)detector.totalSimilar : 0);
            // For example, 125.7 s truncates to 125, giving "02:05".
            gameUI.mainGameUI.currentTrainLayout.time.text = string.Format("{0:D2}:{1:D2}", (int)time / 60, (int)time % 60);


            if (detector.currRecFrame != null && gameStart.IsGamePaid())
            {


                // The fraction of the current segment already played. With start 10, end 14 and t
                // 11 this gives 0.25; the clamp keeps it between 0 and 1 outside the segment.
                float segmentProgress = (t - detector.currRecFrame.startTime) /
                                        (detector.currRecFrame.endTime - detector.currRecFrame.startTime);
                segmentProgress = Mathf.Clamp01(segmentProgress);
                gameUI.mainGameUI.currentTrainLayout.segmentTime.fillAmount = segmentProgress;
                // similar is a percentage, so it is scaled to the 0..1 range of the thresholds.
                // For example, 72 with excellent 0.7 passes 0.7 but not 0.75, giving the 0.8 /
                // 0.78 / 0.7 tier.
                float progress = detector.similar / 100;
                float hp = 0, vp = 0;
                if (progress > detector.currRecFrame.excellent + 0.05)
                {
                    progress = 1;
                    hp = vp = 1;
                }
                else if (progress > detector.currRecFrame.excellent)
                {
                    progress = 0.8f;
                    hp = 0.78f;
                    vp = 0.7f;
                }
                else if (progress > detector.currRecFrame.good)
                {
                    progress = 0.6f;
                    hp = 0.55f;
                    vp = 0.45f;
                }
                else if (progress > detector.currRecFrame.normal)
                {
                    progress = 0.4f;
                    hp = 0.28f;
                    vp = 0.45f;

                }
                else
                {
                    progress = 0.11f;
                    hp = 0.12f;
                    vp = 0.22f;
                }

                if(GameConfig.motionCheck == GameConfig.MotionCheck.None || !gameStart.IsGamePaid())
                {
                    progress = 0;
                }
                // Each check level has its own bar and its own tier value: High uses progress,
                // Normal uses hp and Low uses vp.
                if(GameConfig.motionCheck==GameConfig.MotionCheck.High)
                    gameUI.mainGameUI.currentTrainLayout.realTimeSimilarRight[0].fillAmount = progress;
                if (GameConfig.motionCheck == GameConfig.MotionCheck.Normal)
                    gameUI.mainGameUI.currentTrainLayout.realTimeSimilarRight[1].fillAmount = hp;
                if (GameConfig.motionCheck == GameConfig.MotionCheck.Low)
                    gameUI.mainGameUI.currentTrainLayout.realTimeSimilarRight[2].fillAmount = vp;
            }
            else
            {
                // With no current segment or an unpaid game, every bar is emptied.
                gameUI.mainGameUI.currentTrainLayout.segmentTime.fillAmount = 0;
                gameUI.mainGameUI.currentTrainLayout.realTimeSimilarRight[0].fillAmount = 0;
                gameUI.mainGameUI.currentTrainLayout.realTimeSimilarRight[1].fillAmount = 0;
                gameUI.mainGameUI.currentTrainLayout.realTimeSimilarRight[2].fillAmount = 0;
            }

            // valueChanaged makes the diagnostic line print once per change; it is cleared even
            // when logging is off.
            if (detector.currRecFrame != null && detector.currRecFrame.valueChanaged)
            {
                string msg = string.Format("Time:{0}   T:{1:D3}%   C:{2:D3}%   H:{3:D3}%   V:{4:D3}   W:{5:D3}    VC:{6:D3}   CC:{7:D3}   LT:{8:D3}", TimeSpan.FromSeconds(t),
                    detector.currRecFrame.currSimilarPercent, (int)detector.similar, (int)detector.lastHSimilar, (int)detector.lastVSimilar, (int)detector.lastWSimilar, (int)detector.videoMovement, (int)detector.cameraMovement,
                (int)detector.currRecFrame.lowThreshold);
                if(BrarezaSetting._debugMotion && !Application.isMobilePlatform)
                Debug.Log(msg);
                detector.currRecFrame.valueChanaged = false;
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape)|| Input.GetKeyDown(KeyCode.Return))
        {
			// Inside help, Escape or Return goes back to the game; otherwise it pauses, unless the
			// flow is already in the state named "Pause".
			if (gameUI.mainGameUI.help.activeInHierarchy)
            {
				GoGame ();
            }
            else if (fsmTarget.ActiveStateName!="Pause")
            {
                this.Pause();
            }

        }




        // Runs in every mode and always reads the front video's time.
        TakeShot();
    }

    void TakeShot()
    {
		float time = gameUI.mainGameUI.frontVideo.Control.GetCurrentTimeMs () / 1000f;

        if (!GameConfig.usegif||!GameConfig.enableUseGif)
        {
            // Each shot has a 0.1 s window, and every frame whose time falls inside a window
            // starts a DoTakeShot for it.
            for (int i = 0; i < 3; i++)
            {
                if (time >= takeShotTime[i] && time < takeShotTime[i] + 0.1f)
                {
                    StartCoroutine(DoTakeShot(i));
                }
            }
        }//2017.7.3 use gif
        else
        {

            // In GIF mode the first mark starts recording once, and the second and third marks
            // fire shots 0 and 1.
            if (time >= takeShotTime[0] & gifRecordStarted == false)
            {
                record.Start();
                Debug.Log("start Record Gif");
                gifRecordStarted = true;
            }
            for (int i = 0; i < 2; i++)
            {
                if (time >= takeShotTime[i + 1] && time < takeShotTime[i + 1] + 0.1f)
                {
                    StartCoroutine(DoTakeShot(i));
                }
            }
        }
    }

    IEnumerator DoTakeShot(int i)
    {
        // The shot is taken at once; the one-second wait only delays the end of the coroutine.
        ScreenShot.instance.TakeScreenShot(detector.cameraTexture, 1, 0, i, MotionSegment.Result.Good);
        yield return new WaitForSeconds(1);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        {
			
            // On entering, the mask follows the tip mode and is on only for a paid game with an
            // open camera.
            if (GameConfig.tipMode != GameConfig.TipMode.Off)
                gameUI.mainGameUI.currentTrainLayout.camMask.enabled = gameStart.IsGamePaid() && detector.openCameraSuccess;
            else
                gameUI.mainGameUI.currentTrainLayout.camMask.enabled = false;
        }
    }

    /// <summary>
    /// Handles a scored segment: it stores the segment, shows its result as a tip and may take a
    /// screenshot.
    /// </summary>
    void onNewFrame(MotionDetector detector)
    {

        if (detector.currRecFrame != null)
        {
            if (BrarezaSetting._debugMotion)
            {
                Debug.Log(detector.currRecFrame.result);
            }
            lastSegment = detector.currRecFrame;
            if (GameConfig.tipMode == GameConfig.TipMode.On)
            {
                if (detector.openCameraSuccess)
                {
                    // With tips on, the mask is shown only for results below Good.
                    gameUI.mainGameUI.currentTrainLayout.camMask.enabled = !(detector.currRecFrame.result == MotionSegment.Result.Excellent || detector.currRecFrame.result == MotionSegment.Result.Good);

                }

            }

            enabeTip = false;
            // The cast relies on Tip.TipInfo sharing numeric values with MotionSegment.Result.
            Tip.TipInfo tipInfo = (Tip.TipInfo)detector.currRecFrame.result;

            gameUI.mainGameUI.currentTrainLayout.tip.Show(tipInfo);
            Invoke("restoreEnableTip", 2.5f);


			// When the package has no photo time groups, every scored segment is captured here
			// instead of at timed marks.
			if (gameStart.package.photoTimeGroup.Count <= 0)
			{
				ScreenShot.instance.TakeScreenShot(detector.cameraTexture,1,detector.currRecFrame.currSimilarPercent,
					detector.currRecFrame.group,detector.currRecFrame.result);
			}
        }
    }

    void restoreEnableTip()
    {
        enabeTip = true;
    }

    /// <summary>
    /// Also the front video's finish callback. StopAll runs before GoNext so playback and detection
    /// end before the flow moves on.
    /// </summary>
    public void OnStop()
    {
		gameStart.StopAll ();
        GoNext();
    }

    // fs method
    public void Pause()
    {
        // Pause goes through the flow event "Pause"; Resume returns to whichever state was active
        // before.
        fsmTarget.SendEvent("Pause");
    }

    // fs method
    public void Resume()
    {
        fsmTarget.Fsm.GotoPreviousState();
    }

    void onNeedMotion(MotionDetector detector, bool start)
    {
        // Needs tips enabled, motion checking on and a paid game. A start shows the need-motion
        // tip and blocks further tips for 2.5 s; an end closes the tip.
        if (enabeTip && GameConfig.motionCheck != GameConfig.MotionCheck.None && gameStart.IsGamePaid())
        {
            if (start)
            {
                if (GameConfig.tipMode == GameConfig.TipMode.On)
                    gameUI.mainGameUI.currentTrainLayout.camMask.enabled = gameStart.IsGamePaid() && detector.openCameraSuccess;
                gameUI.mainGameUI.currentTrainLayout.tip.Show(Tip.TipInfo.NeedMotion);
                enabeTip = false;
                Invoke("restoreEnableTip", 2.5f);
            }
            else
            {
                gameUI.mainGameUI.currentTrainLayout.tip.Close();
            }
        }
    }

    void onNeedStop(MotionDetector detector, bool start)
    {
        // Same conditions as onNeedMotion, but this handler does not clear enabeTip, so need-stop
        // tips are not throttled.
        if (enabeTip && GameConfig.motionCheck != GameConfig.MotionCheck.None && gameStart.IsGamePaid())
        {
            if (start)
            {
                if (GameConfig.tipMode == GameConfig.TipMode.On)
                    gameUI.mainGameUI.currentTrainLayout.camMask.enabled = gameStart.IsGamePaid() && detector.openCameraSuccess;

                gameUI.mainGameUI.currentTrainLayout.tip.Show(Tip.TipInfo.NeedStop);
            }
            else
            {
                gameUI.mainGameUI.currentTrainLayout.tip.Close();
            }
        }
    }

    public void GoHelp()
    {
        // The switch to help is delayed by 0.1 s through Invoke.
        Invoke("doHelp", 0.1f);
    }

    public void doHelp()
    {
        if (lastSegment == null){
           //动作打分结束后点击帮助键，lastsegment =null
            return;
        }
        // Clears the group's scoring and the current segment so the paused training is not scored
        // while help plays.
        detector.ClearGroup(lastSegment.group);
        detector.currRecFrame = null;

        gameUI.mainGameUI.frontVideo.Pause();
        if (GameConfig.screenMode == GameConfig.ScreenMode.Three)
            gameUI.mainGameUI.sideVideo.Pause();

        gameUI.mainGameUI.currentTrainLayout.goTutorial.gameObject.SetActive(false);

        gameUI.mainGameUI.help.gameObject.SetActive(true);

        GameMode.gameMode = GameMode.GameModeType.Help;

        Debug.Log(lastSegment.tutorialStart + ":" + lastSegment.tutorialEnd);
        // A paused help player is reused: it seeks to the start in milliseconds (12.5 s becomes
        // 12500), sets the end time and plays. Otherwise the tutorial file is opened with times in
        // seconds.
        if (gameUI.mainGameUI.helpVideo.Control != null && gameUI.mainGameUI.helpVideo.Control.IsPaused())
        {
            Debug.Log("chongkai");
            gameUI.mainGameUI.helpVideo.endtime = lastSegment.tutorialEnd*1000;
            // When the excerpt finishes, GoGame returns to training.
            gameUI.mainGameUI.helpVideo.onFinish = GoGame;
            gameUI.mainGameUI.helpVideo.Control.SeekFast(lastSegment.tutorialStart*1000);
            gameUI.mainGameUI.helpVideo.endtime = lastSegment.tutorialEnd * 1000;
            gameUI.mainGameUI.helpVideo.Control.Play();
        }
        else
        {
            Debug.Log("dakai");
            gameUI.mainGameUI.helpVideo.playVideo(gameStart.package.tutorial.front, lastSegment.tutorialStart, lastSegment.tutorialEnd, false, GoGame);

        }
    }

    /// <summary>
    /// After 0.05 s the material is assigned, but only if the Unity object still exists.
    /// </summary>
    IEnumerator refreshVideo(UITexture tex1, Material m1)
    {
        Debug.Log(tex1);
        yield return new WaitForSeconds(0.05f);
        if (tex1)
        {
            tex1.material = m1;
        }
    }

    IEnumerator refreshVideo(UITexture tex1, Material m1, UITexture tex2, Material m2)
    {
        Debug.Log(tex1 + "     " + tex2);
        yield return new WaitForSeconds(0.05f);
        if (tex1)
        {
            tex1.material = m1;
        }
        if (tex2)
        {
            tex2.material = m2;
        }
    }



    /// <summary>
    /// Only raises the flag; the next OnUpdate schedules doGoGame 0.1 s later.
    /// </summary>
    public void GoGame()
    {
        needGoGame = true;

    }



    void doGoGame()
    {
        // Finish callbacks are cleared first so these players no longer call back into GoGame.
        gameUI.mainGameUI.helpVideo.onFinish = null;
        gameUI.mainGameUI.helpVideo.Pause();
		gameUI.mainGameUI.tutorialVideo.onFinish = null;
		gameUI.mainGameUI.tutorialVideo.Stop();
        gameUI.mainGameUI.currentTutorialUI.gameObject.SetActive(false);
        gameUI.mainGameUI.help.SetActive(false);

        // If detection is no longer running, GameStart.Restart rebuilds training from the start.
        if (!detector.IsDetecting())
        {
            GameMode.gameMode = GameMode.GameModeType.Train;
            gameStart.Restart();
            return;
        }
        gameUI.mainGameUI.currentTrainLayout.gameObject.SetActive(true);
        GameMode.gameMode = GameMode.GameModeType.Train;

        // Training resumes from the start of the group that holds the last scored segment.
        float s = detector.GetSegmentGroupStart(lastSegment);
        Debug.Log("s="+s);

		if (gameStart.package.training.front.Length > 0)
            gameUI.mainGameUI.frontVideo.playVideo(gameStart.package.training.front, s, 0, false, OnStop);
		if (GameConfig.screenMode == GameConfig.ScreenMode.Three && gameStart.package.training.side.Length > 0)
            gameUI.mainGameUI.sideVideo.playVideo(gameStart.package.training.side, s, 0, false, null);
    }

    /// <summary>
    /// Clears lastSegment before returning to training, so help is unavailable until a new segment
    /// is scored.
    /// </summary>
    public void GoTrain()
    {
        lastSegment = null;
        GoGame();
    }

    void UpdateAndResume()
    {
        bool isPaid = gameStart.IsGamePaid();
        bool noCam = WebCamTexture.devices.Length == 0 || detector.openCameraSuccess == false;

        // The no-purchase notice shows when unpaid, the no-camera notice only when paid without a
        // camera, and the live camera only when paid with a camera.
        gameUI.mainGameUI.currentTrainLayout.noBuy.SetActive(!isPaid);
        gameUI.mainGameUI.currentTrainLayout.noCam.SetActive(isPaid && noCam );
        gameUI.mainGameUI.currentTrainLayout.userCam.enabled = isPaid && !noCam;

        gameUI.mainGameUI.gameObject.SetActive(true);

        GameUILayout layout = gameUI.mainGameUI.currentTrainLayout;

        gameUI.mainGameUI.currentTutorialUI.gameObject.SetActive(GameMode.gameMode == GameMode.GameModeType.Tutorial);
        gameUI.mainGameUI.currentTutorialUI.title.SetActive(GameMode.gameMode == GameMode.GameModeType.Tutorial);
        layout.gameObject.SetActive(GameMode.gameMode == GameMode.GameModeType.Train);
        layout.title.SetActive(GameMode.gameMode == GameMode.GameModeType.Train);

        if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
        {

        }
        else if (GameMode.gameMode == GameMode.GameModeType.Train)
        {
            layout.userCam.texture = detector.cameraTexture;
            layout.userCam.uvRect = new Rect(detector.fixedX,0,detector.fixedW,1);
			layout.videoMask.texture = detector.recTex;
			layout.videoMask.gameObject.SetActive(detector.showRecordFrameTex);
			layout.videoMask.enabled = detector.showRecordFrameTex && detector.openCameraSuccess;

            layout.camMask.texture = detector.movementTexture;
            layout.camMask.gameObject.SetActive(isPaid && true);

            layout.camMask.enabled = GameConfig.tipMode == GameConfig.TipMode.On && detector.openCameraSuccess;
        }
        // The overlays are refreshed before the flow returns to the previous state.
        Resume();
    }

    public void DeleteGame()
    {
        // Uninstalls the package by its code, then sends the "Delete" event to the flow.
        GameManager.UninstallGame(gameStart.package.code);
        fsmTarget.SendEvent("Delete");
    }
}

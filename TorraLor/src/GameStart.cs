/*
 * Runs the flow state that opens a training or tutorial session. On entry it takes the pending
 * package from the static handoff field and checks whether the game is paid and a camera opened.
 * If either check fails, it shows the purchase panel and waits. Otherwise it calls StartPlayGame,
 * which resets the canvas scaler, runs Restart and advances the flow. Restart lays out the
 * training UI, binds the detector's textures, picks video paths from the package, starts the
 * videos and motion detection, and writes three screenshot times into Gaming. StopAll, gated by
 * the static needStopAll, tears that down again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using privodex.fenvitix.fs;
using UnityEngine.SceneManagement;

public class GameStart : LogicalFlowAction {
    public string frontVideoPath;
    public string sideVideoPath;
    public string tutorialVideoPath;
    public Texture2D gameName;

    public Gaming gaming;
    public GameUI gameUI;
    public MotionDetector detector;
    public Text waterText;
    private bool noCam;
    /// <summary>
    /// Static handoff filled elsewhere before this state is entered; OnEnter moves it into package
    /// and sets it back to null, so each assigned package is taken by one entry only.
    /// </summary>
    public static GamePackage currPackage = null;
    public GamePackage package;
    private bool _paid;

	/// <summary>
	/// Only IsGamePaid reads this override; OnEnter, Restart and OnUpdate test _paid directly.
	/// </summary>
	public static bool forcePaid;

	/// <summary>
	/// StopAll returns at once unless this is true.
	/// </summary>
	public static bool needStopAll;

    public override void OnEnter ()
    {
        base.OnEnter ();
        package = currPackage;
        currPackage = null;
        _paid = GameManager.IsGamePaid(Loading.loadGameCode);

        // Counts as no camera when no device is listed or the detector reports that opening the
        // camera failed.
        noCam = WebCamTexture.devices.Length == 0 || detector.openCameraSuccess == false;

        if (noCam || !_paid)
        {

            // The panel's back action leads to BackToLobby and its start action to StartPlayGame,
            // so a blocked session can still be started from the panel.
            gameUI.mainGameUI.purchaseUI.OnBackTolobby += BackToLobby;
            gameUI.mainGameUI.purchaseUI.OnStartGame += StartPlayGame;


            gameUI.mainGameUI.purchaseUI.gameObject.SetActive(true);

            // The panel receives both flags so it can show which condition blocked the start.
            gameUI.mainGameUI.purchaseUI.SetNoCameraPaidValue(noCam, _paid);
        }

        // When blocked, nothing more happens on entry; the session starts only if the panel raises
        // its start event.
        if (noCam || !_paid)
        {
            return;
        }
        else
        {
            StartPlayGame();
        }
	}

    /// <summary>
    /// The package held by this state is released when the component is destroyed, if one was
    /// taken.
    /// </summary>
    void OnDestroy()
    {
        if(package!=null)
        package.Release();
    }

    public bool IsGamePaid()
    {
		if (forcePaid) {
			return true;
		}
        return _paid;
    }

	/// <summary>
	/// Only marks the game as paid; it does not start play or change the UI.
	/// </summary>
	public void SetPaid(){
		_paid = true;
	}

	void StartPlayGame(){
		// 点击开始的时候，检查屏幕是否强制变宽了；如果变宽了，应该改回去
		if (gameUI.mainGameUI.transform.parent.GetComponent<CanvasScaler>().
			matchWidthOrHeight == 0) 
		{
			gameUI.mainGameUI.transform.parent.GetComponent<CanvasScaler> ().
			matchWidthOrHeight = 1;
		}

        // Restart must run before GoNext so the videos and detection are already running when the
        // flow moves on.
        Restart();

        GoNext();
    }

    /// <summary>
    /// Also called by Gaming.doGoGame when detection has stopped, so it must rebuild the whole
    /// training view from scratch.
    /// </summary>
    public void Restart()
    {
        gameUI.mainGameUI.purchaseUI.gameObject.SetActive(false);
        // The layout that is current before ActiveLayout is hidden first; currentTrainLayout is
        // read again only after ActiveLayout and ActiveTutorial have run.
        if (gameUI.mainGameUI.currentTrainLayout != null)
        {
            gameUI.mainGameUI.currentTrainLayout.gameObject.SetActive(false);
        }
        gameUI.mainGameUI.ActiveLayout((int)GameConfig.screenMode);

		gameUI.mainGameUI.ActiveTutorial(BrarezaSetting.Aspect); // 有一些布局差异

        GameUILayout layout = gameUI.mainGameUI.currentTrainLayout;

        layout.gameObject.SetActive(GameMode.gameMode == GameMode.GameModeType.Train);
        layout.title.SetActive(GameMode.gameMode == GameMode.GameModeType.Train);


        if (GameConfig.screenMode == GameConfig.ScreenMode.Three) //横竖屏布局切换
        {
            // Depends on the layout's child order: child 0 is the background, child 1 the other
            // camera and child 2 the user camera.
            RectTransform backguang = layout.transform.GetChild(0).GetComponent<RectTransform>();
            RectTransform otherUserCam = layout.transform.GetChild(1).GetComponent<RectTransform>();
            RectTransform userCam = layout.transform.GetChild(2).GetComponent<RectTransform>();


            // Pins the user camera to the top edge of the background. For example, a background at
            // y 0 with height 1000 and a camera of height 400 gives y = 0 + 500 - 200 = 300; the
            // next line pins the other camera to the bottom edge at -300.
            userCam.anchoredPosition = new Vector2(0, backguang.anchoredPosition.y + backguang.rect.height / 2 - userCam.rect.height / 2);
            otherUserCam.anchoredPosition = new Vector2(0, backguang.anchoredPosition.y - backguang.rect.height / 2 + otherUserCam.rect.height / 2);
        }

        layout.userCam.enabled = true;
       
        
        gameUI.mainGameUI.gameObject.SetActive(true);        
        gameUI.mainGameUI.traning.SetActive(true);
        gameUI.mainGameUI.currentTrainLayout.gameName.text = package.name;

        if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
        {

        }
        else if (GameMode.gameMode == GameMode.GameModeType.Train)
        {
            layout.userCam.texture = detector.cameraTexture;
            // Shows only the horizontal band of the camera image from fixedX to fixedX plus
            // fixedW, at full height.
            layout.userCam.uvRect = new Rect(detector.fixedX, 0, detector.fixedW, 1);

            layout.otherUserCam.texture = detector.cameraTexture;
            layout.otherUserCam.uvRect = new Rect(detector.fixedX, 0, detector.fixedW, 1);
			
			layout.videoMask.texture = detector.recTex;
			layout.videoMask.gameObject.SetActive(detector.showRecordFrameTex);
			layout.videoMask.enabled = detector.showRecordFrameTex && detector.openCameraSuccess;

            layout.camMask.texture = detector.movementTexture;
            layout.camMask.gameObject.SetActive(_paid && true);

            layout.camMask.enabled = GameConfig.tipMode == GameConfig.TipMode.On && detector.openCameraSuccess;
        }

        // Video paths and the name texture come from the package when one is present; otherwise
        // the serialized field values stay in use.
        if (package != null)
        {
            if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
            {
                tutorialVideoPath = package.tutorial.front;
                sideVideoPath = package.tutorial.side;
            }
            else
            if (GameMode.gameMode == GameMode.GameModeType.Train)
            {
                frontVideoPath = package.training.front;
                sideVideoPath = package.training.side;
            }
            gameName = package.nameTexture;
        }

        MainGameUI ui = this.gameUI.mainGameUI;
        if (gameName != null)
        {
            layout.gameName.text = package.name;
            this.gameUI.mainGameUI.currentTutorialUI.gamename.text = package.name;
        }

        if (GameMode.gameMode == GameMode.GameModeType.Train)
        {
			// An empty path skips that video. The front video's finish callback is Gaming.OnStop,
			// so the session ends when the front video ends.
			if(frontVideoPath.Length>0)
                ui.frontVideo.playVideo(frontVideoPath, 0, 0, false, gaming.OnStop);
			if(sideVideoPath.Length>0)
                ui.sideVideo.playVideo(sideVideoPath, 0, 0, false, null);

            detector.StartDetect(package.training.recordBytes, package.training.recordFrame);
			int index;
			List<int>  pickedGroups=new List<int>();
			System.Collections.ArrayList times=new System.Collections.ArrayList();
			if(package.photoTimeGroup.Count>0)
			{
				// Picks up to three distinct random group indices and retries on duplicates. With
				// only two groups, only two are picked.
				while(pickedGroups.Count<3 && pickedGroups.Count<package.photoTimeGroup.Count)
				{	
					index=UnityEngine.Random.Range(0,package.photoTimeGroup.Count);
				{
					if(!pickedGroups.Contains(index))
					{
						pickedGroups.Add(index);
					}
				}
				}
				for(int i=0;i<pickedGroups.Count;i++)
				{
					// Each group must be an ArrayList of boxed floats, because the unboxing cast
					// below accepts no other element type.
					times=(System.Collections.ArrayList)package.photoTimeGroup[pickedGroups[i]];
					index=UnityEngine.Random.Range(0,times.Count);
					// Shot i gets a random time from the i-th picked group. When fewer than three
					// groups exist, the remaining entries keep their earlier values.
					gaming.takeShotTime[i]=(float)times[index];
				}
			}
			else
			{
				// Integer Range excludes its maximum, so the shots fall at 10 to 49, 50 to 69 and
				// 70 to 89 seconds.
				gaming.takeShotTime[0]=UnityEngine.Random.Range(10,50);
				gaming.takeShotTime[1]=UnityEngine.Random.Range(50,70);
				gaming.takeShotTime[2]=UnityEngine.Random.Range(70,90);
			}
            Debug.Log("gamingtakeshotTime"+gaming.takeShotTime[0]+" "+gaming.takeShotTime[1]+" "+gaming.takeShotTime[2]);
        }

		string name = package.name;
		DateTime now = DateTime.Now;

		// The watermark shows the package name and today's year, month and day.
		waterText.text =
			string.Format("运动吧认证：{0}  {1:d}年{2:d}月{3:d}日", name, now.Year, now.Month, now.Day);
    }

	public void StopAll(){
		if (!needStopAll) {
			return;
		}

		Debug.Log ("StopAll====================");
        MainGameUI ui = gameUI.mainGameUI;
        // Only the videos belonging to the current mode are stopped. Detection is ended and the UI
        // hidden in every mode.
        if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
        {
            ui.tutorialVideo.Stop();
        }
        else if (GameMode.gameMode == GameMode.GameModeType.Help)
        {
            ui.helpVideo.Stop();
        }
        else if (GameMode.gameMode == GameMode.GameModeType.Train)
        {
            ui.frontVideo.Stop();
            ui.sideVideo.Stop();
        }
        detector.EndDetect();

        gameUI.mainGameUI.Hide();

        ui.gameObject.SetActive(false);
    }

    public override void OnUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // While the start is blocked, Escape clears the game queue and loads the Main level;
            // during play it pauses through FitnessGameLogical instead.
            if (noCam|| !_paid)
            {
                GameQueue.Clear();
                Loading.LoadLevel("Main");
            }
            else
            {
                FitnessGameLogical.instance.Pause();
            }
        }
    }

    //返回运动吧主页
    void BackToLobby()
    {
		// Resets the purchase panel's scaler to match height before loading the Main scene
		// directly through SceneManager.
		gameUI.mainGameUI.purchaseUI.GetComponent<CanvasScaler> ().
		matchWidthOrHeight = 1;
        SceneManager.LoadScene("Main");
    }
}

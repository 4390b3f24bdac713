/*
 * Moves between scenes through a dedicated Loading scene. A caller sets the static fields
 * (nextLevel, gameMD5, loadGameCode, gameLocalVersion) and calls LoadLevel, which opens the
 * Loading scene. This component's Start then runs DoLoading, which loads the target scene, takes
 * an installed fitness package's scene from its asset bundle and sets up the shared fitness UI.
 * The static fields are the only link between caller and loader, so they must be set before
 * LoadLevel. Afterwards the loader forces a garbage collection and destroys its own GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QUARORIO_GAME1;
using Refactoring;
using UnityEngine.SceneManagement;
public class Loading : MonoBehaviour {
	static public string nextLevel = "";
	static public int nextLevelversion=0;
	static public string gameMD5 = "";
	static public float gameLocalVersion=0;
	public static string fitnessGameName="";
    public static string myGameCode = "";
    public static string loadGameCode = "";
	[Serializable]
	public class FitnessGameInfo  {
		public string shortName;
		public string gameName;
		public string gameNameCHS;
		public string gameCategoryName = "";
		public int gameTime = 0;
		public int gameCategory = 0;
		public bool isCollection = false;
		public bool isMintue = false;
		public float perfectCalorie = 0f;
		public bool enableLevelSetting = false;
		public bool enableExerciseMode = false;
	}
	/// <summary>
	/// Fixed table searched linearly by shortName in GetGameInfo; the entry with isMintue set gives
	/// no gameTime and keeps 0.
	/// </summary>
	static public FitnessGameInfo[] gGameNameTbl = new FitnessGameInfo[]{
		new FitnessGameInfo{shortName="R3", gameName="equilibrium", gameTime=8, gameNameCHS="平衡", gameCategory=4, gameCategoryName="女性瘦身", perfectCalorie=16},
		new FitnessGameInfo{shortName="S6", gameName="wildfire", gameTime=3, gameNameCHS="突变", gameCategory=2, gameCategoryName="儿童娱乐", perfectCalorie=49.0f},
		new FitnessGameInfo{shortName="S5", gameName="trespass", gameTime=3, gameNameCHS="拦截", gameCategory=2, gameCategoryName="儿童娱乐", perfectCalorie=47.6f},
		new FitnessGameInfo{shortName="S3", gameName="precisio", gameTime=3, gameNameCHS="轮胎", gameCategory=3, gameCategoryName="男性健身", perfectCalorie=51.4f},
		new FitnessGameInfo{shortName="C2", gameName="ricochet", gameTime=10, gameNameCHS="弹跳", gameCategory=2, gameCategoryName="儿童娱乐", perfectCalorie=185.33f},
		new FitnessGameInfo{shortName="C3", gameName="pulsate", gameTime=10, gameNameCHS="定位", gameCategory=2, gameCategoryName="儿童娱乐", perfectCalorie=152.67f},
		new FitnessGameInfo{shortName="S2", gameName="reflex", gameTime=3, gameNameCHS="反射", gameCategory=1, gameCategoryName="老年康体", perfectCalorie=39.2f},
		new FitnessGameInfo{shortName="S1", gameName="breakspeed", gameTime=3, gameNameCHS="砖头", gameCategory=2, gameCategoryName="儿童娱乐", perfectCalorie=50.2f},
		new FitnessGameInfo{shortName="S4", gameName="sidewinder", gameTime=3, gameNameCHS="老鹰", gameCategory=3, gameCategoryName="男性健身", perfectCalorie=45.6f},
		new FitnessGameInfo{shortName="C1", gameName="cascade", gameTime=2, gameNameCHS="瀑布", gameCategory=1, gameCategoryName="老年康体", perfectCalorie=136.0f},
		new FitnessGameInfo{shortName="C4", gameName="hitcon", gameTime=10, gameNameCHS="连击", gameCategory=1, gameCategoryName="老年康体", perfectCalorie=152.67f},
		new FitnessGameInfo{shortName="S7", gameName="gravityball", gameTime=2, gameNameCHS="引力", gameCategory=2, gameCategoryName="儿童娱乐", perfectCalorie=49.0f},
		new FitnessGameInfo{shortName="S8", gameName="boxing", gameTime=3, gameNameCHS="拳击", gameCategory=2, gameCategoryName="儿童娱乐", perfectCalorie=49.0f},
		new FitnessGameInfo{shortName="R1", gameName="energyflow", gameTime=8, gameNameCHS="太极", gameCategory=6, gameCategoryName="柔韧平衡", perfectCalorie=20.27f},
		new FitnessGameInfo{shortName="R2", gameName="outbreak", gameTime=8, gameNameCHS="感应", gameCategory=1, gameCategoryName="老年康体", perfectCalorie=17.60f},
		new FitnessGameInfo{shortName="A1", gameName="Exercise", isMintue=true, gameNameCHS="健身操", gameCategory=8, gameCategoryName="娱乐健身", perfectCalorie=200f},
	};

	public static string gameName = "";
	/// <summary>
	/// Session length in minutes, multiplied by 60 for the countdown; 6 gives 360 s unless a time
	/// parameter read by CheckParam changes it, and being static, a value set for one game carries
	/// over to the next.
	/// </summary>
	public static int mGametime=6;

    /// <summary>
    /// Resets timeScale to 1 so the scaled WaitForSeconds delays in DoLoading still elapse when the
    /// caller had paused time, then records the target and opens the Loading scene, whose instance
    /// of this component continues in Start.
    /// </summary>
    public static void LoadLevel(string level)
    {
        AppStatus.instance.Hide();
        Time.timeScale = 1f;
        nextLevel = level;
        SceneManager.LoadScene("Loading");
        Resources.UnloadUnusedAssets();
    }
    void Start()
    {
        StartCoroutine(DoLoading());
    }
    IEnumerator DoLoading()
    {
		// Frees memory from the scene just left before anything new is loaded.
		GC.Collect(GC.MaxGeneration, GCCollectionMode.Default);
		yield return new WaitForSeconds(0.2f);

		Physics.gravity = Vector3.down * 9.8f;
		
		GamePackage pack = new GamePackage();
		// Branches on nextLevel: "Main" and "Game" replace the scene, "Exercise" and any other
		// non-empty name load scenes additively, and an empty name loads nothing.
		if (nextLevel == "Main"){
			AsyncOperation async = SceneManager.LoadSceneAsync (nextLevel);
			yield return async;
			yield return Resources.UnloadUnusedAssets ();
			yield return new WaitForSeconds (0.2f);
		}else if (nextLevel == "Game")
		{
            // GetGameRootPath returns an empty string for a package that is not installed, which
            // turns the file read by LoadGame into "/package.json".
            string root = GameManager.GetGameRootPath(gameMD5);
            yield return StartCoroutine(GameManager.LoadGame(root, pack, this));
			// A package without a training video falls back to a new GamePackage that plays only
			// tutorial.mp4 from the package folder under persistentDataPath.
			if (!string.IsNullOrEmpty(pack.training.front)) {
				GameStart.currPackage = pack;
            }
            else {
                GameStart.currPackage = new GamePackage();
                GameStart.currPackage.tutorial.front = Application.persistentDataPath + "/GameInstall/" + gameMD5 + "/tutorial.mp4";
            }
            AsyncOperation async = SceneManager.LoadSceneAsync (nextLevel);
			yield return async;
			yield return Resources.UnloadUnusedAssets ();
			yield return new WaitForSeconds (0.2f);
		}
		else if (nextLevel == "Exercise")
		{
			Debug.Log ("Exercise");
			// CheckParam must run first, because it sets mGametime and the exercise mode used
			// below.
			CheckParam();
			string scenePath = Application.persistentDataPath + "/GameInstall/"+ gameMD5 + "/ExerciseGame.unity3d";
			Debug.Log ("ExercisescenePath" + scenePath);
			// The bundle stays loaded until the additive scene has finished loading, since that
			// scene comes from it; Unload(false) then frees the bundle but keeps the objects
			// already loaded.
			AssetBundle ab= AssetBundle.LoadFromFile(scenePath);
			AsyncOperation async = SceneManager.LoadSceneAsync ("ExerciseGame", LoadSceneMode.Additive);
			yield return async;
			ab.Unload(false);
			yield return Resources.UnloadUnusedAssets ();
			yield return new WaitForSeconds (0.2f);
				gameName = "Exercise";
				// Countdown in seconds from mGametime minutes, e.g. time=5 in the parameters gives
				// 300.
				FitnessGameLogical.instance.SetGameTime (mGametime*60, QUARORIO_GAME1.uiControl.TimingType.countdown);
				yield return Resources.UnloadUnusedAssets ();
				FitnessGaming.instance.showMainUI = false;
				GameObject control = GameObject.Find ("Exercise_UI");
				AdjustLeft.disableMainUIElements = false;
				AdjustLeft.useMainUIElementsInGame = false;
				AdjustRight.adjustEndEventTarget = control;
				AdjustRight.message = "finishAdjust";
				FitnessGaming.disableESC = true;
				FitnessGameLogical.instance.InitGame ();
		} else if (nextLevel.Length > 0)
        {
            CheckParam();
            AsyncOperation async = SceneManager.LoadSceneAsync("NewGameUI", LoadSceneMode.Additive);
			yield return async;
			// Only a package whose local version is not above the app's current version gets its
			// FitnessGame scene loaded; otherwise only NewGameUI is added.
			if (gameLocalVersion <= BrarezaSetting.CurrentVesion) {
				string scenePath = Application.persistentDataPath + "/GameInstall/"+ gameMD5 + "/FitnessGame.unity3d";
				Debug.Log ("FitnessscenePath" + scenePath);
				AssetBundle ab= AssetBundle.LoadFromFile(scenePath);
				AsyncOperation async1 = SceneManager.LoadSceneAsync("FitnessGame", LoadSceneMode.Additive);
                // LoadSceneAsync returns null when the scene cannot be found, for example when the
                // bundle lacks FitnessGame; the user is then offered a way back to Main and the
                // bundle is released.
                if (async1 == null) {
         	        MessageBox.instance.ShowOK("游戏包上传错误", "返回大厅", () => { BackToLobby();});
                    if (ab) ab.Unload(false);
                    yield return null;
				}else {
					yield return async1;
					 ab.Unload(false);
					yield return Resources.UnloadUnusedAssets();
					yield return new WaitForSeconds(0.2f);
					FitnessGaming.disableESC = false;
					FitnessGaming.instance.showMainUI = true;
					AdjustLeft.disableMainUIElements = true;
					AdjustLeft.useMainUIElementsInGame = true;
					AdjustRight.adjustEndEventTarget = null;
					AdjustLeft.useCameraTexture = false;
					AdjustRight.message = "";
					Refactoring.uiControl myUiControl = Refactoring.uiControl.instance;
					Debug.Log("myUiControl");
					// The game's root object is found as the parent of WebCamera, and its name
					// becomes the game name; every child under that root is then activated.
					gameName=GameObject.Find("WebCamera").transform.parent.name;
					fitnessGameName = gameName;
					Debug.Log("LoadScenegameName"+gameName);
					// Ten ascending score thresholds handed to the UI, which runs with scoring, no
					// levels, a countdown and smooth adding.
					int[] scoreTbl = {1000,2000,3000,4000,5000,6000,7000,8000,9000,11000};
					myUiControl.gameLevel = 1;
					myUiControl.MyUI_init (mGametime*60, QUARORIO_GAME1.uiControl.ScoreType.score , QUARORIO_GAME1.uiControl.LevelType.unable, QUARORIO_GAME1.uiControl.LevelMode.normal, QUARORIO_GAME1.uiControl.TimingType.countdown, QUARORIO_GAME1.uiControl.AddMode.smooth, scoreTbl);
					GameObject gameRoot=GameObject.Find(gameName);
					
					for(int i=0;i<gameRoot.transform.childCount;i++)
					{
						gameRoot.transform.GetChild(i).gameObject.SetActive(true);
					}
					FitnessGameLogical.instance.gameObject.SetActive(false);
					GameObject.Find("soundControl").SendMessage("playback1");
					GameObject.Find("MainControl").SendMessage("StartHelp");
				}

			}
		}
        // Collect, wait for finalizers, then collect again, so the second pass reclaims objects
        // whose finalizers ran in between.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
		Invoke("DestroySelf",0.1f);
	}
	
    private void BackToLobby()
    { 
        SceneManager.LoadScene ("Main");
    }
    /// <summary>
    /// Reads the catalog entry for loadGameCode, matched by layoutID, and parses its param string
    /// of '&amp;'-separated key=value pairs, e.g. "time=5&amp;fitnessType=x" sets mGametime to 5
    /// and exerciseMode to "x". Pieces without '=' and unknown keys are ignored, a non-integer time
    /// makes int.Parse throw, and an unknown code leaves info null.
    /// </summary>
    void CheckParam() {
        var info = GameManager.GetGameInfo(loadGameCode);
        string paramText = info.param;
        string[] pairs = paramText.Split ('&');  //用&分割字符串
		foreach (string pair in pairs)
		{
			string[]  keyValue = pair.Split ('=');  //用=分割需要的时间
			if (keyValue.Length > 1)
			{
				string runParameter = keyValue[0];
				string value = keyValue[1];
				switch(runParameter)
				{
				case "time":  
					mGametime=int.Parse(value);
					Debug.Log("RealTime" + mGametime);
					break;
				case "fitnessType":
					FitnessGameLogical.exerciseMode = value;
					break;
				}
			}
		}
    }
	/// <summary>
	/// Returns null when no entry has that shortName; this searches the local table, unlike
	/// GameManager.GetGameInfo.
	/// </summary>
	public static FitnessGameInfo GetGameInfo(string shortName){
		foreach (FitnessGameInfo info in gGameNameTbl){
			if (info.shortName == shortName){
				return info;
			}
		}
		return null;
	}
	void DestroySelf()
	{
		Destroy(gameObject);
	}
}

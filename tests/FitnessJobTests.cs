using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QUARORIO_EXERCISE;
using QUARORIO_GAME1.uiControl;
using TorraLor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Build;

// Issue 7's jobs, driven through the fitness scene ("NewGameUI" with a level, or the Exercise's) as the example lays it out.
public class FitnessJobTests : IDisposable {
	FitnessScene s;
	PlayMakerFSM fsm => s.fsm;
	FitnessGameLogical game => s.game;
	AdjustLeft left => s.left;
	AdjustRight right => s.right;
	FitnessGaming gaming => s.gaming;
	FitnessResult result => s.result;
	FitnessResultUI resultUI => s.resultUI;
	PurchaseUI purchase => s.purchase;
	Exercise_Control exercise => s.exercise;
	QUARORIO_GAME1.soundControl sound => s.sound;
	AudioClip clip;
	List<string> heard = new List<string>();

	// Nothing the scripts ran threw or logged an engine error.
	public void Dispose() {
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	static TortaLinCamera Cam { get { return TortaLinManager.instance.webCamera; } }

	// Both calibration hands waving.
	static bool Hands(int k, int x, int y) {
		return FitnessRig.Square(29, 2, 36)(k, x, y) || FitnessRig.Square(104, 2, 36)(k, x, y);
	}

	// The course, launched as the lobby launches it. The Exercise (type 3) goes through Loading, which loads the
	// course's ExerciseGame bundle scene and sets it up. A fitness game's level is set up here as Loading sets it
	// up, since Loading then hands it to the level's own scripts (in the course's bundle, not in this code).
	void Course(string level, bool paid, Func<int, int, int, bool> frames) {
		FitnessRig.Reset();
		s = null;
		bool ex = level == "Exercise";
		Hashtable h = new Hashtable { { "code", "C4" }, { "layout_id", "L4" }, { "name", "连击" }, { "paid", paid }, { "md5", "m4" }, { "type", ex ? 3 : 5 }, { "param", "time=1" } };
		DownloadableGame g = new DownloadableGame(h);
		GameManager.gamelist["fitness"] = new List<DownloadableGame> { g };
		GameConfig.usegif = GameConfig.enableUseGif = GameConfig.enableUpload = GameConfig.enableSE = GameConfig.enableBGM = true;
		GameConfig.enableKeboard = false;
		AdjustLeft.useCameraTexture = false;
		clip = MovieTexture.FromFolder(FitnessRig.Sees(frames), 15).audioClip;
		Action<bool> build = level1 => {
			s = new FitnessScene().Level(level1, clip).NewGameUI();
			s.events.onGame.AddListener(() => heard.Add("game"));
			s.events.onResult.AddListener(() => heard.Add("result"));
			s.events.onReturnToGame.AddListener(() => heard.Add("resume"));
		};
		if (ex) {
			string dir = Directory.CreateDirectory(Application.persistentDataPath + "/GameInstall/m4").FullName;
			File.WriteAllBytes(dir + "/ExerciseGame.unity3d", new byte[1]);
			EngineHost.RegisterScene("Loading", LobbyScene.Loading);
			EngineHost.RegisterScene("ExerciseGame", () => build(true));
			LessonRig.Item(g).Dotrain(null);
			for (int i = 0; i < 30 && (s == null || GameObject.Find("Loading") != null); i++)
				EngineHost.Step(0.05f);
			return;
		}
		Loading.loadGameCode = "L4";
		Loading.myGameCode = "C4";
		Loading.nextLevel = level;
		FitnessGaming.disableESC = false;
		AdjustLeft.useMainUIElementsInGame = true;
		AdjustRight.adjustEndEventTarget = null;
		EngineHost.RegisterScene("NewGameUI", () => build(false));
		EngineHost.LoadScene("NewGameUI");
		gaming.showMainUI = true;
		Refactoring.uiControl.instance.MyUI_init(60, ScoreType.score, LevelType.unable, LevelMode.normal, TimingType.countdown, AddMode.smooth, new[] { 1000, 2000 });
	}

	// Steps until the flow is in that state (at most 10 s).
	void RunTo(string state) {
		for (int i = 0; i < 200 && fsm.ActiveStateName != state; i++)
			EngineHost.Step(0.05f);
		Assert.Equal(state, fsm.ActiveStateName);
	}

	[Fact]
	public void CalibrationFillsEachRingWhileItsHandWaves() {
		Course("Exercise", false, Hands);
		// Loading gave the session the course's minutes ("time=1") and made the Exercise hear the calibration's end.
		Assert.Equal((60f, exercise.gameObject), (gaming.gameTime, AdjustRight.adjustEndEventTarget));
		EngineHost.RunFor(1.5f);
		Assert.Equal("AdjustLeft", fsm.ActiveStateName);
		Assert.True(purchase.notPaidNotice.activeSelf && !purchase.startButton.gameObject.activeSelf);
		Assert.Equal(TortaLinCamera.State.NC_CLOSE, Cam.currentState);
		purchase.BackToLobby();
		EngineHost.Step();
		Assert.Equal("Main", EngineHost.ActiveSceneName);

		// Paid, with a camera: the left hand waves; the right one is still until the player waves it.
		Course("Exercise", true, FitnessRig.Square(29, 2, 36));
		RunTo("AdjustLeft");
		Assert.Equal(new Rect(110, 125, 74, 74), Cam.shakeAreas[0].position);
		Assert.Same(Cam.cameraTexture, exercise.cameraView.texture);
		Assert.Same(Cam.cameraMaterial, GameObject.Find("WebCamera").GetComponent<Renderer>().sharedMaterial);
		EngineHost.RunFor(1.2f);
		float filled = left.circleCircle.fillAmount;
		Assert.InRange(filled, 0.3f, 0.95f);
		// The hand stops: after failTime the ring drains; waving again fills it up and moves on.
		Cam.currentState = TortaLinCamera.State.NC_CLOSE;
		FitnessRig.LeftHand(false);
		Cam.currentState = TortaLinCamera.State.NC_OPEN;
		EngineHost.RunFor(1f);
		Assert.InRange(left.circleCircle.fillAmount, 0.01f, filled - 0.2f);
		Cam.currentState = TortaLinCamera.State.NC_CLOSE;
		FitnessRig.LeftHand(true);
		Cam.currentState = TortaLinCamera.State.NC_OPEN;
		RunTo("AdjustRight");
		Assert.Equal(new Rect(410, 125, 74, 74), Cam.shakeAreas[0].position);
		EngineHost.RunFor(2.5f);
		Assert.Equal(0f, right.circleAmount);
		Cam.currentState = TortaLinCamera.State.NC_CLOSE;
		FitnessRig.RightHand();
		Cam.currentState = TortaLinCamera.State.NC_OPEN;
		EngineHost.RunFor(2.3f);
		Assert.Equal("AdjustRight", fsm.ActiveStateName);
		RunTo("Gaming");

		// The game ends the calibration: the waiting Exercise hears it once, then counts the player's moves.
		game.endDisappearRight();
		Assert.Equal("0", exercise.countLabel.text);
		exercise.countLabel.text = "-";
		game.endDisappearRight();
		Assert.Equal("-", exercise.countLabel.text);
		Cam.currentState = TortaLinCamera.State.NC_CLOSE;
		FitnessRig.Sees((k, x, y) => FitnessRig.Square(104 + 2 * Math.Min(k % 8, 3), 0, 36)(k, x, y));
		Cam.currentState = TortaLinCamera.State.NC_OPEN;
		EngineHost.RunFor(2f);
		Assert.InRange(game.gameCalorie, 2, 6);
		// The Exercise ends the session when its time is up; its count is the result's calories.
		for (int i = 0; i < 600 && fsm.ActiveStateName != "Result"; i++)
			EngineHost.Step(0.1f);
		Assert.Equal(("Result", game.gameCalorie), (fsm.ActiveStateName, resultUI.calorie));
		Assert.InRange(gaming.currTime, 60f, 60.2f);
	}

	[Fact]
	public void SessionCountsDownTakesPhotosAndEndsInResult() {
		Course("hitcon", true, Hands);
		RunTo("AdjustLeft");
		Assert.Contains("game", heard);
		RunTo("Gaming");
		Assert.True(gaming.topUI.activeSelf);
		game.changeColorAndScore(1200);
		game.changeFillAmount(0.5f);
		game.changeColor();
		game.ShowLevelUp();
		game.ShowLevelUp();
		Image fill = gaming.progress.fillRect.GetComponent<Image>();
		Assert.Equal(Color.red, fill.color);
		EngineHost.RunFor(1f, 0.05f);
		Assert.Equal(("1200", 0.5f, "2", "LEVEL 2"), (gaming.scoreUI.scoreLabel.text, gaming.progress.value, gaming.levelUI.levelLabel.text, gaming.levelUp.label.text));
		Assert.Equal(Color.white, fill.color);
		EngineHost.RunFor(0.9f, 0.05f);
		Assert.False(gaming.levelUp.label.gameObject.activeSelf);
		Assert.Equal("00:58", gaming.timeUI.timeLabel.text);

		EngineHost.RunFor(13.5f, 0.05f);
		Assert.True(File.Exists(Application.persistentDataPath + "/GifCapture.gif"));
		Assert.Single(gaming.photos);
		EngineHost.RunFor(10f, 0.05f);
		Assert.Equal(2, gaming.photos.Count);
		// The first shot with more than 30 s left starts the GIF; with the GIF, the next one replaces the oldest of two.
		game.ScreenShot();
		game.ScreenShot();
		EngineHost.Step();
		Assert.Equal(2, gaming.photos.Count);
		EngineHost.RunFor(5f, 0.05f);
		Assert.Equal(3, gaming.photos.Count);
		for (int i = 0; i < 700 && fsm.ActiveStateName == "Gaming"; i++)
			EngineHost.Step(0.05f);
		Assert.Equal("Result", fsm.ActiveStateName);
		Assert.InRange(gaming.currTime, 60f, 60.2f);
		Assert.Equal(TortaLinCamera.State.NC_CLOSE, Cam.currentState);
	}

	[Fact]
	public void PauseFreezesResumesAndExitQueuesAZeroResult() {
		Course("hitcon", true, Hands);
		EngineHost.RunFor(0.5f);
		game.Pause();
		EngineHost.Step();
		Assert.Equal("Start", fsm.ActiveStateName);
		RunTo("Gaming");
		EngineHost.RunFor(1f);
		game.Pause();
		Assert.Equal("Pause", fsm.ActiveStateName);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("暂停", MessageBox.instance.message);
		float t = gaming.currTime;
		EngineHost.RunFor(1f);
		Assert.Equal(t, gaming.currTime);
		MessageBox.instance.OnCancel();
		Assert.Equal(("Gaming", 1f), (fsm.ActiveStateName, Time.timeScale));
		Assert.Contains("resume", heard);
		EngineHost.RunFor(0.5f);
		Assert.True(gaming.currTime > t);

		game.Pause();
		MessageBox.instance.OnOk();
		Assert.Equal(TortaLinCamera.State.NC_CLOSE, Cam.currentState);
		EngineHost.Step();
		GameResult r = ResultCommiter.instance.queue[ResultCommiter.instance.queue.Count - 1];
		Assert.Equal((0, 0, 0, "C4"), (r.gameScore, r.calorie, r.gameTime, r.gameName));
		Assert.Equal(ResultCommiter.signParam("0", "0", "0", r.playDateTime, r.key, "C4", r.token), r.sign);
		Assert.Equal(("Main", "Loading"), (Loading.nextLevel, EngineHost.ActiveSceneName));
	}

	[Fact]
	public void ResultAddsTimeRanksStampsAndCommits() {
		Course("hitcon", true, Hands);
		RunTo("Gaming");
		game.changeColorAndScore(8000);
		// Ended by hand after 34.05 s of the minute: 25 unused whole seconds.
		EngineHost.RunFor(34.02f, 0.05f);
		EngineHost.PressKey(KeyCode.E);
		EngineHost.Step(0.05f);
		Assert.Equal("Result", fsm.ActiveStateName);
		int score = 8025;
		int calorie = Mathf.FloorToInt(score / 10000f * 152.67f);
		EngineHost.RunFor(1f, 0.05f);
		Assert.Equal((score, calorie, 60), (resultUI.score, resultUI.calorie, resultUI.time));
		Assert.Equal((score.ToString(), calorie.ToString(), "1"), (resultUI.scoreLabel.text, resultUI.calorieLabel.text, resultUI.timeLabel.text));
		Assert.Same(resultUI.levelSprites[1], resultUI.rankItems[0].level.sprite);
		Assert.True(resultUI.rankItems[0].plus.enabled && resultUI.rankItems[0].plus.sprite == resultUI.PlusSprites[0]);
		Assert.Contains("连击", result.waterText.text);
		Assert.EndsWith("成绩：B+", result.waterText.text);
		Assert.Contains("result", heard);
		Assert.All(new[] { 0, 1 }, i => Assert.True(resultUI.photos[i].photo.texture is RenderTexture && resultUI.photos[i].select.isOn));

		result.Commit();
		Assert.Equal("上传中", resultUI.commitButtonLabel.text);
		Assert.False(resultUI.commitButton.GetComponent<Button>().interactable);
		EngineHost.RunFor(0.3f);
		GameResult r = ResultCommiter.instance.queue[ResultCommiter.instance.queue.Count - 1];
		Assert.Equal((score, calorie, 1, "C4"), (r.gameScore, r.calorie, r.gameTime, r.gameName));
		Assert.Equal(3, r.photoString.Count);
		Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Application.persistentDataPath + "/GifCapture.gif")), r.photoString[0]);
		Assert.Equal(("Main", "Loading"), (Loading.nextLevel, EngineHost.ActiveSceneName));
	}

	// A target at x: its two surfaces fade with two changeALPHA_once each.
	handcontrol Target(float x) {
		Material m = new Material(Shader.Find("Unlit/Texture"));
		handcontrol t = Add<handcontrol>("target");
		t.transform.position = new Vector3(x, 20, 0);
		t.hand_eff = Go("effect", null, false);
		t.time_stay = 3;
		t.m_diff = t.m_outside = m;
		t.ani = Add<Animation>("ani", t.transform).gameObject;
		t.control = GameObject.Find("MainControl");
		t.surfaces = new GameObject[2];
		for (int i = 0; i < 2; i++) {
			t.surfaces[i] = Add<MeshRenderer>("surface" + i, t.transform).gameObject;
			t.surfaces[i].AddComponent<changeALPHA_once>();
			changeALPHA_once fadeOut = t.surfaces[i].AddComponent<changeALPHA_once>();
			fadeOut.from = 1;
			fadeOut.to = 0;
		}
		t.restart();
		return t;
	}

	[Fact]
	public void HandWaveTargetScoresOrDeducts() {
		// A target at x 0 watches (280,200) and (370,200): the hands there move towards each other.
		Course("hitcon", true, (k, x, y) => Hands(k, x, y) || FitnessRig.Square(72, 1, 56)(k, x, y) || FitnessRig.Square(105, -1, 56)(k, x, y));
		RunTo("Gaming");
		mycontrol control = GameObject.Find("MainControl").AddComponent<mycontrol>();
		control.soundcontrol = sound;
		handcontrol hit = Target(0);
		Assert.Equal(3, Cam.shakeAreas.Count);
		Assert.Equal(new Rect(370, 200, 80, 80), Cam.shakeAreas[1].position);
		EngineHost.RunFor(2f);
		Assert.True(hit == null);
		Assert.Single(Cam.shakeAreas);
		Assert.Equal(100, game.gameScore);
		Assert.Same(clip, sound.effect.clip);
		Assert.Equal("100", gaming.scoreUI.scoreLabel.text);

		// A target where nothing moves runs out: the score drops and the bar flashes.
		handcontrol miss = Target(-5);
		Animation ani = miss.ani.GetComponent<Animation>();
		EngineHost.RunFor(3.2f);
		Assert.True(ani.isPlaying);
		EngineHost.RunFor(0.5f);
		Assert.False(ani.isPlaying);
		Assert.Equal(50, game.gameScore);
		Assert.Equal(Color.red, gaming.progress.fillRect.GetComponent<Image>().color);
		EngineHost.RunFor(0.5f);
		Assert.True(miss == null);
		Assert.Single(Cam.shakeAreas);
	}
}

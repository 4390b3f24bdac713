using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QUARORIO_EXERCISE;
using TorraLor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Fitness courses from calibration to result, driven through the fitness scenes as the example registers them: "NewGameUI" with the
// hand-wave level ("FitnessGame"), or the Exercise's "ExerciseGame".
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
	DownloadableGame course;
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

	// The course, launched from its lobby tile as the lobby launches it, through Loading: the Exercise (type 3) loads
	// its ExerciseGame bundle scene; a fitness game loads "NewGameUI" and its FitnessGame bundle scene, the hand-wave
	// level, whose control Loading hands the game to.
	void Course(string level, bool paid, Func<int, int, int, bool> frames) {
		FitnessRig.Reset();
		bool ex = level == "Exercise";
		course = new DownloadableGame(new Hashtable { { "code", "C4" }, { "id", "C4" }, { "layout_id", "L4" }, { "name", "连击" }, { "paid", paid }, { "md5", "m4" }, { "type", ex ? 3 : 5 }, { "param", "time=1" } });
		GameManager.gamelist["fitness"] = new List<DownloadableGame> { course };
		GameConfig.usegif = GameConfig.enableUseGif = GameConfig.enableUpload = GameConfig.enableSE = GameConfig.enableBGM = true;
		GameConfig.enableKeboard = false;
		AdjustLeft.useCameraTexture = false;
		clip = MovieTexture.FromFolder(FitnessRig.Sees(frames), 15).audioClip;
		Action<FitnessScene> listen = f => {
			f.events.onGame.AddListener(() => heard.Add("game"));
			f.events.onResult.AddListener(() => heard.Add("result"));
			f.events.onReturnToGame.AddListener(() => heard.Add("resume"));
		};
		string dir = Directory.CreateDirectory(Application.persistentDataPath + "/GameInstall/m4").FullName;
		File.WriteAllBytes(dir + (ex ? "/ExerciseGame.unity3d" : "/FitnessGame.unity3d"), new byte[1]);
		EngineHost.RegisterScene("Main", () => {});
		EngineHost.RegisterScene("Loading", LobbyScene.Loading);
		EngineHost.RegisterScene("ExerciseGame", () => listen(s = new FitnessScene().Level(true, clip).NewGameUI()));
		EngineHost.RegisterScene("NewGameUI", () => s = new FitnessScene().NewGameUI());
		EngineHost.RegisterScene("FitnessGame", () => listen(s.HandWave(clip)));
		Launch();
	}

	void Launch() {
		s = null;
		LessonRig.Item(course).Dotrain(null);
		for (int i = 0; i < 30 && (s == null || GameObject.Find("Loading") != null); i++)
			EngineHost.Step(0.05f);
	}

	static void Press(KeyCode key) {
		EngineHost.PressKey(key);
		EngineHost.Step(0.05f);
	}

	// Steps until the flow is in that state (at most 10 s).
	void RunTo(string state) {
		for (int i = 0; i < 200 && fsm.ActiveStateName != state; i++)
			EngineHost.Step(0.05f);
		Assert.Equal(state, fsm.ActiveStateName);
	}

	[Fact]
	public void CalibrationFillsEachRingThenTheExerciseCountsMovesUntilTimeIsUp() {
		// The left hand waves; the right one is still until the player waves it.
		Course("Exercise", true, FitnessRig.Square(29, 2, 36));
		// Loading gave the session the course's minutes ("time=1") and made the Exercise hear the calibration's end.
		Assert.Equal((60f, exercise.gameObject), (gaming.gameTime, AdjustRight.adjustEndEventTarget));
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

		// The flow's step after the right ring ended the calibration: the waiting Exercise heard it (once) and counts
		// the player's moves.
		Assert.Equal(("0", null), (exercise.countLabel.text, AdjustRight.adjustEndEventTarget));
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
		// Loading handed the game to the level's control, which handed the flow back: calibration starts.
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
		// The first shot with more than 30 s left starts the GIF; with the GIF, the next one replaces the oldest of two,
		// which moves to the end and holds the new shot; the other keeps its own.
		Texture oldest = gaming.photos[0].texture, other = gaming.photos[1].texture;
		game.ScreenShot();
		game.ScreenShot();
		EngineHost.Step();
		Assert.Equal(2, gaming.photos.Count);
		Assert.Same(other, gaming.photos[0].texture);
		Assert.NotSame(oldest, gaming.photos[1].texture);
		EngineHost.RunFor(5f, 0.05f);
		Assert.Equal(3, gaming.photos.Count);
		Assert.DoesNotContain(gaming.photos, p => p.texture == null);
		for (int i = 0; i < 700 && fsm.ActiveStateName == "Gaming"; i++)
			EngineHost.Step(0.05f);
		Assert.Equal("Result", fsm.ActiveStateName);
		Assert.InRange(gaming.currTime, 60f, 60.2f);
		Assert.Equal(TortaLinCamera.State.NC_CLOSE, Cam.currentState);
	}

	[Fact]
	public void EscapePausesCalibrationAndTheSessionAndExitQueuesAZeroResult() {
		Course("hitcon", true, Hands);
		// Escape pauses calibration too; Escape on the dialog resumes it.
		RunTo("AdjustLeft");
		Press(KeyCode.Escape);
		Assert.Equal(("Pause", 0f, "暂停"), (fsm.ActiveStateName, Time.timeScale, MessageBox.instance.message));
		Press(KeyCode.Escape);
		Assert.Equal(("AdjustLeft", 1f, false), (fsm.ActiveStateName, Time.timeScale, MessageBox.instance.IsShow()));
		// And the right ring's.
		RunTo("AdjustRight");
		Press(KeyCode.Escape);
		Assert.Equal(("Pause", 0f), (fsm.ActiveStateName, Time.timeScale));
		Press(KeyCode.Escape);
		Assert.Equal(("AdjustRight", 1f), (fsm.ActiveStateName, Time.timeScale));
		RunTo("Gaming");
		EngineHost.RunFor(1f);
		// The dialog (made in the first pause) runs after the flow: the Escape that shows it again is not its Cancel.
		Press(KeyCode.Escape);
		Assert.Equal("Pause", fsm.ActiveStateName);
		float t = gaming.currTime;
		EngineHost.RunFor(1f);
		Assert.Equal(t, gaming.currTime);
		Press(KeyCode.Escape);
		Assert.Equal(("Gaming", 1f), (fsm.ActiveStateName, Time.timeScale));
		Assert.Contains("resume", heard);
		EngineHost.RunFor(0.5f);
		Assert.True(gaming.currTime > t);

		Press(KeyCode.Escape);
		Press(KeyCode.Return);
		Assert.Equal(TortaLinCamera.State.NC_CLOSE, Cam.currentState);
		EngineHost.Step();
		GameResult r = ResultCommiter.instance.queue[ResultCommiter.instance.queue.Count - 1];
		Assert.Equal((0, 0, 0, "C4"), (r.gameScore, r.calorie, r.gameTime, r.gameName));
		Assert.Equal(ResultCommiter.signParam("0", "0", "0", r.playDateTime, r.key, "C4", r.token), r.sign);
		Assert.Equal(("Main", "Loading"), (Loading.nextLevel, EngineHost.ActiveSceneName));

		// Played again, the dialog runs before the new flow: the Escape it takes as Cancel does not pause again.
		Launch();
		RunTo("Gaming");
		Press(KeyCode.Escape);
		Press(KeyCode.Escape);
		Assert.Equal("Gaming", fsm.ActiveStateName);
	}

	[Fact]
	public void ResultAddsTimeRanksStampsAndCommits() {
		Course("hitcon", true, Hands);
		RunTo("Gaming");
		// Ended by hand after 34.05 s of the minute: 25 unused whole seconds.
		EngineHost.RunFor(34.02f, 0.05f);
		game.changeColorAndScore(8000);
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

		EngineHost.Click("commit");
		Assert.Equal("上传中", resultUI.commitButtonLabel.text);
		Assert.False(resultUI.commitButton.GetComponent<Button>().interactable);
		EngineHost.RunFor(0.3f);
		GameResult r = ResultCommiter.instance.queue[ResultCommiter.instance.queue.Count - 1];
		Assert.Equal((score, calorie, 1, "C4"), (r.gameScore, r.calorie, r.gameTime, r.gameName));
		Assert.Equal(3, r.photoString.Count);
		Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Application.persistentDataPath + "/GifCapture.gif")), r.photoString[0]);
		Assert.Equal("Main", EngineHost.ActiveSceneName);
	}

	// The target the level's control put up.
	static handcontrol Target() {
		return Assert.Single(UnityEngine.Object.FindObjectsOfType<handcontrol>());
	}

	[Fact]
	public void HandWaveLevelPutsUpTargetsThatScoreOrDeduct() {
		// The middle target watches (280,200) and (370,200): the hands there move towards each other.
		// The camera size setting 1 opens the camera at 960x720; the areas keep their 640x480 places.
		Course("hitcon", true, (k, x, y) => Hands(k, x, y) || FitnessRig.Square(72, 1, 56)(k, x, y) || FitnessRig.Square(105, -1, 56)(k, x, y));
		GameConfig.camerasize = 1;
		RunTo("Gaming");
		EngineHost.Step();
		Assert.Equal(960, Cam.cameraTexture.width);
		handcontrol hit = Target();
		Assert.Equal(3, Cam.shakeAreas.Count);
		Assert.Equal(new Rect(370, 200, 80, 80), Cam.shakeAreas[1].position);
		EngineHost.RunFor(2f);
		Assert.True(hit == null);
		Assert.Equal(100, game.gameScore);
		Assert.Same(clip, sound.effect.clip);
		Assert.Equal("100", gaming.scoreUI.scoreLabel.text);

		// The next one goes up on the left, where nothing moves: it runs out, the score drops and the bar flashes.
		handcontrol miss = Target();
		Assert.Equal(new Rect(90, 200, 80, 80), Cam.shakeAreas[1].position);
		Animation ani = miss.ani.GetComponent<Animation>();
		EngineHost.RunFor(2f);
		Assert.True(ani.isPlaying);
		for (int i = 0; i < 60 && game.gameScore == 100; i++)
			EngineHost.Step();
		Assert.Equal(50, game.gameScore);
		Assert.False(ani.isPlaying);
		Assert.Equal(Color.red, gaming.progress.fillRect.GetComponent<Image>().color);
		EngineHost.RunFor(0.6f);
		Assert.True(miss == null);
	}

	[Fact]
	public void AnUnpaidCourseStopsAtItsNoticeEvenAfterASessionWhoseCameraDidNotOpen() {
		// The camera, opened in calibration, has an empty folder: calibration passes without it. The player leaves.
		Course("hitcon", true, Hands);
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", MotionRig.Temp());
		RunTo("Gaming");
		Press(KeyCode.Escape);
		Press(KeyCode.Return);
		EngineHost.RunFor(0.5f);

		// Then an unpaid course (of the same package) stops at its notice.
		course = new DownloadableGame(new Hashtable { { "code", "C3" }, { "id", "C3" }, { "layout_id", "L3" }, { "name", "定位" }, { "md5", "m4" }, { "type", 5 }, { "param", "time=1" } });
		GameManager.gamelist["fitness"].Add(course);
		Launch();
		RunTo("AdjustLeft");
		EngineHost.RunFor(3f);
		Assert.Equal("AdjustLeft", fsm.ActiveStateName);
		Assert.True(purchase.notPaidNotice.activeSelf && !purchase.startButton.gameObject.activeSelf);
		Assert.Equal(TortaLinCamera.State.NC_CLOSE, Cam.currentState);
		Press(KeyCode.Escape);
		EngineHost.RunFor(0.5f);
		Assert.Equal("Main", EngineHost.ActiveSceneName);

		// A paid course with no camera goes on from its notice's start button.
		Course("hitcon", true, Hands);
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", null);
		RunTo("AdjustLeft");
		Assert.True(purchase.noCameraNotice.activeSelf);
		EngineHost.Click("start");
		RunTo("Gaming");
	}
}

/*
 * Drives whole lessons through the scene flow LessonRig builds: launching a course, training
 * against the front video, the help replay, pausing and exiting, the result and its upload, the
 * tutorial player and the purchase notice. Each test starts from LessonRig.Reset, advances
 * simulated time with EngineHost.RunFor or Step, and checks the state name on s.fsm, video
 * positions in milliseconds and UI text. Results leaving a session are checked as GameResult
 * entries in ResultCommiter.instance.queue.
 */
using System;
using System.Collections;
using System.IO;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

// Video lessons, driven as the scenes drive them (LessonRig builds the scenes).
public class LessonTests : IDisposable {
	// Nothing the scripts ran threw or logged an engine error.
	public void Dispose() {
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	/// <summary>
	/// Fails the test when nothing by that name can be clicked, then steps one frame so the click's
	/// effects are visible.
	/// </summary>
	static void Click(string name) {
		Assert.True(EngineHost.Click(name), name);
		EngineHost.Step();
	}

	/// <summary>
	/// Formats whole seconds as MM:SS: 125.7 s gives (int)125, so 125 / 60 = 2 and 125 % 60 = 5, or
	/// 02:05; minutes are not capped.
	/// </summary>
	static string Clock(float seconds) {
		return string.Format("{0:D2}:{1:D2}", (int)seconds / 60, (int)seconds % 60);
	}

	[Fact]
	public void LaunchingACourseHandsItsPackageToTheGameScene() {
		LessonRig.Reset();
		DownloadableGame g = LessonRig.Install(true);
		GamePackage got = null;
		// The Game scene's builder only records GameStart.currPackage, so the test can inspect
		// what the launch handed over.
		EngineHost.RegisterScene("Game", () => got = GameStart.currPackage);
		LessonRig.Item(g).Dotrain(null);
		EngineHost.RunFor(0.5f);
		// Installed course files are expected under persistentDataPath/GameInstall/ followed by
		// LessonRig.Md5.
		string root = Application.persistentDataPath + "/GameInstall/" + LessonRig.Md5;
		Assert.Equal(("Game", GameMode.GameModeType.Train, "L100", "C100"), (EngineHost.ActiveSceneName, GameMode.gameMode, Loading.loadGameCode, Loading.myGameCode));
		Assert.Equal(("晨练", root + "/main.mp4", root + "/tutorial.mp4", "", 3), (got.name, got.training.front, got.tutorial.front, got.tutorial.side, got.training.recordFrame.Length));
		Assert.Equal(8, got.nameTexture.width);
		// photoTimeGroup holds ArrayLists of boxed floats, hence the cast of the list and then of
		// its item.
		Assert.Equal(2f, (float)((ArrayList)got.photoTimeGroup[1])[0]);

		Loading.LoadLevel("Main");
		EngineHost.RunFor(0.5f);
		Assert.Equal("Main", EngineHost.ActiveSceneName);

		// A fitness game (type other than 3, 4, 6) loads the scene named by its id from its bundle; none is installed.
		LessonRig.Item(LessonRig.Install(true, 5)).DoPlay();
		EngineHost.RunFor(0.5f);
		// The play path is expected to set nextLevel to the id 101 and mGametime to 1 before the
		// scene load fails.
		Assert.Equal(("101", 1), (Loading.nextLevel, Loading.mGametime));
		Assert.True(MessageBox.instance.IsShow());
		Assert.Equal("游戏包上传错误", MessageBox.instance.message);
		// The failed load leaves exactly one engine error, which is cleared so Dispose does not
		// fail the test.
		Assert.Contains("'FitnessGame' couldn't be loaded", Assert.Single(EngineHost.Errors));
		EngineHost.Errors.Clear();
	}

	[Fact]
	public void TrainingSessionFollowsTheFrontVideoUntilItEnds() {
		LessonRig.Reset();
		LessonScene s = LessonRig.Play(true, GameMode.GameModeType.Train);
		// After 3 s the flow should be in Gaming with the camera open and detecting.
		EngineHost.RunFor(3f);
		MainGameUI m = s.main;
		privodex.fenvitix.fs.GameUILayout l = m.trainLayouts[1];
		Assert.Equal("Gaming", s.fsm.ActiveStateName);
		Assert.True(s.detector.openCameraSuccess && s.detector.IsDetecting());
		Assert.Same(l, m.currentTrainLayout);
		Assert.Equal((true, false, "晨练"), (l.gameObject.activeSelf, m.trainLayouts[0].gameObject.activeSelf, l.gameName.text));
		Assert.True(m.frontVideo.Control.IsPlaying());
		Assert.EndsWith("/main.mp4", m.frontVideo.m_VideoPath);
		Assert.Equal(0f, m.sideVideo.Info.GetDurationMs()); // two-screen mode closes the side video
		// takeShotTime is cloned before sorting so the game's own array keeps its order; the times
		// are 1, 2 and 3 s in any order.
		float[] shots = (float[])s.gaming.takeShotTime.Clone();
		Array.Sort(shots);
		Assert.Equal(new float[] { 1, 2, 3 }, shots);
		// The label counts down from the 8000 ms video: at 3000 ms played it should read Clock(5),
		// which is 00:05.
		Assert.Equal(Clock((8000 - m.frontVideo.Control.GetCurrentTimeMs()) / 1000f), l.time.text);
		Assert.Matches(@"^\d\d%$", l.similar.text);
		Assert.InRange(l.segmentTime.fillAmount, 0.01f, 1f);
		Assert.True(l.tip.fsm.activeSelf); // segment A was graded at 2 s
		Assert.NotNull(l.tip.texture.texture);

		// 3 + 5.5 = 8.5 s runs past the 8 s video's end, so the flow should be in Result, with the
		// GIF saved and two photos kept.
		EngineHost.RunFor(5.5f);
		Assert.Equal("Result", s.fsm.ActiveStateName);
		Assert.True(File.Exists(Application.persistentDataPath + "/GifCapture.gif"));
		Assert.Equal(2, ScreenShot.instance.capturePhotos.Count);
	}

	[Fact]
	public void HelpReplaysTheTutorialPartOfTheLastSegmentThenTrainsItsGroupAgain() {
		LessonRig.Reset();
		LessonScene s = LessonRig.Play(true, GameMode.GameModeType.Train);
		EngineHost.RunFor(2.6f);
		MainGameUI m = s.main;
		Click("goTutorial");
		EngineHost.RunFor(0.3f);
		Assert.Equal(GameMode.GameModeType.Help, GameMode.gameMode);
		Assert.True(m.help.activeSelf && m.frontVideo.Control.IsPaused() && m.helpVideo.Control.IsPlaying());
		Assert.EndsWith("/tutorial.mp4", m.helpVideo.m_VideoPath);
		// Help is expected to start the tutorial video near 10 s, at most 400 ms past it after 0.3
		// s of simulated time.
		Assert.InRange(m.helpVideo.Control.GetCurrentTimeMs(), 10000, 10400);
		// Segment 0's count and result are expected to be cleared when help starts, so its group
		// is graded again from scratch.
		Assert.Equal((0, MotionSegment.Result.NoResult), (s.detector.segments[0].totalCnt, s.detector.segments[0].result));

		// 2.2 s more is expected to end the help clip and return to training with the front video
		// playing again.
		EngineHost.RunFor(2.2f);
		Assert.Equal(GameMode.GameModeType.Train, GameMode.gameMode);
		Assert.False(m.help.activeSelf);
		Assert.True(m.frontVideo.Control.IsPlaying());
		Assert.InRange(m.frontVideo.Control.GetCurrentTimeMs(), 0, 500); // group 1 starts at 0 s
	}

	[Fact]
	public void PauseStopsTheVideosAndExitQueuesAZeroResult() {
		LessonRig.Reset();
		LessonScene s = LessonRig.Play(true, GameMode.GameModeType.Train);
		EngineHost.RunFor(1f);
		// One Step after the key press lets the flow take the Escape and enter Pause.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		MediaPlayer front = s.main.frontVideo;
		Assert.Equal("Pause", s.fsm.ActiveStateName);
		Assert.True(front.Control.IsPaused() && s.pause.pause.activeSelf);
		Assert.Equal(("课程锻炼暂停中", "继续锻炼", "退出锻炼"), (s.pause.label.text, s.pause.leftText.text, s.pause.rightText.text));
		// The front video's time must not move during 0.5 s of pause.
		float at = front.Control.GetCurrentTimeMs();
		EngineHost.RunFor(0.5f);
		Assert.Equal(at, front.Control.GetCurrentTimeMs());

		Click("left");
		EngineHost.RunFor(0.5f);
		Assert.Equal("Gaming", s.fsm.ActiveStateName);
		Assert.False(s.pause.pause.activeSelf);
		// After resuming, the 0.5 s of play must advance the video by more than 300 ms.
		Assert.True(front.Control.GetCurrentTimeMs() > at + 300);

		// Paused again, the dialog's exit runs once (Pause adds its buttons' listeners on each entry).
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Click("right");
		EngineHost.Step();
		// Assert.Single shows the exit ran once; a listener left over from the first pause would
		// queue a second result.
		GameResult r = Assert.Single(ResultCommiter.instance.queue);
		Assert.Equal(("C100", 0, 0, false, "learner"), (r.gameName, r.gameScore, r.calorie, r.isWatchVideo, r.user));
		EngineHost.RunFor(0.5f);
		Assert.Equal("Main", EngineHost.ActiveSceneName);

		// Paused while a tutorial plays (the Tutorial step went on), the dialog's right button starts training.
		s = LessonRig.Play(true, GameMode.GameModeType.Tutorial, true);
		s.tutorial.Quit();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Assert.Equal(("Pause", "观看视频暂停中"), (s.fsm.ActiveStateName, s.pause.label.text));
		Assert.Equal(("返回大厅", "开始锻炼"), (s.pause.leftText.text, s.pause.rightText.text));
		Click("right");
		EngineHost.RunFor(1f);
		// Starting training is expected to reload the lesson, so LessonRig.Scene becomes a new
		// LessonScene.
		Assert.NotSame(s, LessonRig.Scene);
		Assert.Equal((GameMode.GameModeType.Train, "Gaming"), (GameMode.gameMode, LessonRig.Scene.fsm.ActiveStateName));
		Assert.True(LessonRig.Scene.main.frontVideo.Control.IsPlaying());
	}

	[Fact]
	public void ResultRanksTheSessionAndUploadsItWithPhotosAndTheGif() {
		LessonRig.Reset();
		LessonScene s = LessonRig.Play(true, GameMode.GameModeType.Train);
		// 9.5 s runs past the 8 s video's end and leaves time for the result screen to show.
		EngineHost.RunFor(9.5f);
		ResultUI ui = s.resultUI;
		Assert.Equal("Result", s.fsm.ActiveStateName);
		Assert.True(ui.gameObject.activeSelf && !s.main.gameObject.activeSelf);
		int score = int.Parse(ui.score.text);
		// Calories are score / 10000 * 65 truncated: a score of 8500 gives (int)55.25, shown as
		// 55.
		Assert.Equal(((int)(score / 10000f * 65)).ToString(), ui.calorie.text);
		Assert.Equal("00:08", ui.time.text);
		// The score is the segments' mean similarity out of 10000 (normal check); the rank shown is the one stamped.
		float mean = 0;
		// A segment with no samples adds 0 but still counts in the mean: similarities 0.9 and 0.8
		// give 1.7 / 2 * 10000 = 8500.
		foreach (MotionSegment g in s.detector.segments) mean += g.totalCnt == 0 ? 0 : g.totalSimilar / g.totalCnt;
		Assert.Equal(Mathf.FloorToInt(mean / s.detector.segments.Length * 10000), score);
		Assert.StartsWith("运动吧认证：晨练", s.result.info.text);
		Assert.EndsWith("成绩：" + ui.rankTex.texture.name, s.result.info.text);
		Assert.IsType<RenderTexture>(ui.photoButtons[1].photo.texture);
		Assert.NotNull(ui.gifPlayer.GifTexture);

		Click("commit");
		GameResult r = Assert.Single(ResultCommiter.instance.queue);
		Assert.Equal(("C100", score, 0), (r.gameName, r.gameScore, r.gameTime));
		// the sign: the MD5 of score, time, calorie, date, key, course and token written one after another
		string signed = score + "0" + ui.calorie.text + r.playDateTime + r.key + "C100tok";
		// Convert.ToHexString gives upper-case hex, so it is lowered to compare with the sign.
		Assert.Equal(Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(signed))).ToLowerInvariant(), r.sign);
		// The GIF file's bytes come first, then the photos; 0x89 is the first byte of every PNG.
		Assert.Equal(3, r.photoString.Count);
		Assert.Equal(File.ReadAllBytes(Application.persistentDataPath + "/GifCapture.gif"), Convert.FromBase64String(r.photoString[0]));
		Assert.Equal(0x89, Convert.FromBase64String(r.photoString[1])[0]); // PNG
		EngineHost.RunFor(0.5f);
		Assert.Equal("Main", EngineHost.ActiveSceneName);
		Assert.Null(s.gaming.gameStart.package.training.recordBytes);   // the scene's end released the package

		// With skipCommit the result step moves the flow straight on to its end.
		Result.skipCommit = true;
		s = LessonRig.Play(true, GameMode.GameModeType.Train);
		EngineHost.RunFor(9.5f);
		// skipCommit is static, so it is reset right after the run, before any assert could fail
		// and leave it set for other tests.
		Result.skipCommit = false;
		Assert.Equal("End", s.fsm.ActiveStateName);
	}

	[Fact]
	public void TutorialPlaysWithItsProgressBarAndLeadsToTrainingOrTheLobby() {
		LessonRig.Reset();
		LessonScene s = LessonRig.Play(true, GameMode.GameModeType.Tutorial);
		MediaPlayer v = s.main.tutorialVideo;
		EngineHost.RunFor(2f);
		Assert.Equal("Tutorial", s.fsm.ActiveStateName);
		Assert.True(s.taiChi.tutorialUI.activeSelf && v.Control.IsPlaying());
		// The slider's value is milliseconds / 60000, so at 2000 ms it is about 0.0333 while the
		// label reads 00:02.
		Assert.Equal((Clock(v.Control.GetCurrentTimeMs() / 1000f), v.Control.GetCurrentTimeMs() / 60000), (s.bar.nowtime.text, s.bar.us.value));
		float at = v.Control.GetCurrentTimeMs();
		// RightArrow seeks 30 s forward and LeftArrow 10 s back, leaving the video near at + 20 s.
		EngineHost.PressKey(KeyCode.RightArrow);
		EngineHost.Step();
		Assert.InRange(v.Control.GetCurrentTimeMs(), at + 30000, at + 30100);
		EngineHost.PressKey(KeyCode.LeftArrow);
		EngineHost.Step();
		Assert.InRange(v.Control.GetCurrentTimeMs(), at + 20000, at + 20200);
		// A drag of the slider seeks; the slider then follows the video, which plays on from there.
		EngineHost.Drag("slider", 0.75f);
		EngineHost.Step();
		// A slider value of 0.75 lands at 45000 ms, which is 0.75 of the slider's 60000 ms range.
		Assert.InRange(v.Control.GetCurrentTimeMs(), 45000, 45100);
		EngineHost.RunFor(1f);
		// One more second of play moves it to about 46 s.
		Assert.InRange(v.Control.GetCurrentTimeMs(), 45900, 46200);
		EngineHost.PressKey(KeyCode.Space);
		EngineHost.Step();
		Assert.True(v.Control.IsPaused());
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		// After Escape, the back button is expected to queue one result marked as a watched video
		// and to return to Main.
		Click("back");
		GameResult r = Assert.Single(ResultCommiter.instance.queue);
		Assert.True(r.isWatchVideo);
		EngineHost.RunFor(0.2f);
		Assert.Equal("Main", EngineHost.ActiveSceneName);

		// The old Tutorial step: its start button goes on; the tutorial panel's Play then starts training.
		s = LessonRig.Play(true, GameMode.GameModeType.Tutorial, true);
		Assert.Equal(("Tutorial", "晨练"), (s.fsm.ActiveStateName, s.tutorial.gameNameText.text));
		s.tutorial.PauseShow();
		s.tutorial.PauseShow();   // shown twice, its start button still goes on once
		Click("tutorialPause/row/first");
		EngineHost.RunFor(0.2f);
		Assert.Equal("Gaming", s.fsm.ActiveStateName);
		// The Gaming step is entered with the front video stopped; only the panel's Play starts
		// training.
		Assert.False(s.main.frontVideo.Control.IsPlaying());
		Click("play");
		EngineHost.RunFor(0.5f);
		Assert.Equal(GameMode.GameModeType.Train, GameMode.gameMode);
		Assert.True(s.main.frontVideo.Control.IsPlaying() && s.main.currentTrainLayout.gameObject.activeSelf);

		// ShortMovieContrl plays the course's clip (main.mp4 when there is no tutorial.mp4) in a loop.
		File.Delete(Application.persistentDataPath + "/GameInstall/" + LessonRig.Md5 + "/tutorial.mp4");
		GameObject clip = new GameObject("clip");
		// The object is inactive while both components are added, so neither's Awake/OnEnable runs
		// until it is activated, as in a loaded scene.
		clip.SetActive(false);
		MediaPlayer mp = clip.AddComponent<MediaPlayer>();
		clip.AddComponent<ShortMovieContrl>();
		clip.SetActive(true);
		// 9 s of an 8 s clip means the loop has restarted, so the time should lie between 0.1 and
		// 1.5 s.
		EngineHost.RunFor(9f);
		Assert.EndsWith("/main.mp4", mp.m_VideoPath);
		Assert.True(mp.Control.IsPlaying());
		Assert.InRange(mp.Control.GetCurrentTimeMs(), 100, 1500);
	}

	[Fact]
	public void AnUnpaidCourseStopsAtThePurchaseNotice() {
		LessonRig.Reset();
		LessonScene s = LessonRig.Play(false, GameMode.GameModeType.Train);
		PurchaseUI p = s.main.purchaseUI;
		Assert.Equal("GameStart", s.fsm.ActiveStateName);
		Assert.True(p.gameObject.activeSelf && p.notPaidNotice.activeSelf);
		Assert.False(EngineHost.Click("Purchase/start"));   // no start button to click
		EngineHost.RunFor(1f);
		Assert.Equal("GameStart", s.fsm.ActiveStateName);
		Assert.False(s.detector.IsDetecting());
		Assert.True(string.IsNullOrEmpty(s.main.frontVideo.m_VideoPath));
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(0.5f);
		Assert.Equal("Main", EngineHost.ActiveSceneName);

		// A paid course without a camera goes on only from the notice's start button.
		LessonRig.Reset();
		// Without CAMERA_FRAMES there is no camera, so the no-camera notice shows, and its start
		// button can be clicked.
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", null);
		s = LessonRig.Play(true, GameMode.GameModeType.Train);
		p = s.main.purchaseUI;
		Assert.True(p.noCameraNotice.activeSelf && !p.notPaidNotice.activeSelf);
		Assert.Equal("GameStart", s.fsm.ActiveStateName);
		Click("Purchase/start");
		EngineHost.RunFor(0.3f);
		Assert.Equal("Gaming", s.fsm.ActiveStateName);
		Assert.True(s.main.frontVideo.Control.IsPlaying());
	}
}

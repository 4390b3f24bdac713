// The lesson scene "Game", laid out as the Inspector wires it (the tests build it here too).
using System;
using OldMoatGames;
using privodex.fenvitix.fs;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Game builds the whole scene and returns an instance whose fields expose the pieces. Either
/// tutorial or taiChi is set, never both, and bar is set only with taiChi.
/// </summary>
public class LessonScene {
	public MainGameUI main;
	public ResultUI resultUI;
	public MotionDetector detector;
	public PlayMakerFSM fsm;
	public Gaming gaming;
	public Pause pause;
	public Result result;
	public TaiChiTutorial taiChi;
	public Tutorial tutorial;
	public jindutiao bar;

	// A dialog whose GetChild(0).GetChild(0) is the button selected first.
	static GameObject Dialog(string name, Transform parent, string first = "first") {
		GameObject d = Go(name, parent);
		Add<Button>(first, Go("row", d.transform).transform);
		return d;
	}

	/// <summary>
	/// One blank 1×1 RGBA32 texture without mipmaps per name, kept in argument order.
	/// Textures("r0", "r1") therefore gives r0 at index 0 and r1 at index 1.
	/// </summary>
	static Texture2D[] Textures(params string[] names) {
		return Array.ConvertAll(names, n => new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = n });
	}

	static MediaPlayer Player(string name, Transform parent) {
		return Add<MediaPlayer>(name, parent);
	}

	/// <summary>
	/// One layout per mode, named layout0, layout1 and so on, with the detector handed to its tip.
	/// </summary>
	static GameUILayout Layout(int mode, Transform parent, MotionDetector d) {
		GameUILayout l = Add<GameUILayout>("layout" + mode, parent);
		Transform t = l.transform;
		Go("background", t).AddComponent<RectTransform>();
		l.otherUserCam = Go("otherUserCam", t).AddComponent<RawImage>();
		l.userCam = Go("userCam", t).AddComponent<RawImage>();
		l.otherUserCam.gameObject.AddComponent<RectTransform>();
		l.userCam.gameObject.AddComponent<RectTransform>();
		l.title = Go("title", t);
		l.videoMask = Add<RawImage>("videoMask", t);
		l.camMask = Add<RawImage>("camMask", t);
		l.gameName = Add<Text>("gameName", t);
		l.similar = Add<Text>("similar", t);
		l.time = Add<Text>("time", t);
		l.segmentTime = Add<Image>("segmentTime", t);
		l.SimilarRightGameObject = new GameObject[3];
		l.realTimeSimilarRight = new Image[3];
		// Three bars, each stored as an object in SimilarRightGameObject and as its Image in
		// realTimeSimilarRight at the same index.
		for (int i = 0; i < 3; i++) l.realTimeSimilarRight[i] = (l.SimilarRightGameObject[i] = Go("bar" + i, t)).AddComponent<Image>();
		l.tip = Add<Tip>("tip", t);
		l.tip.detector = d;
		l.tip.fsm = Go("tipPanel", l.tip.transform);
		l.tip.texture = Add<RawImage>("tipImage", l.tip.transform);
		// Six tip textures, with the "!" variants in the same order, so index i in one array
		// matches index i in the other.
		l.tip.tex = Textures("Improve", "Normal", "Good", "Excellent", "NeedStop", "NeedMotion");
		l.tip.FightingTexture2Ds = Textures("Improve!", "Normal!", "Good!", "Excellent!", "NeedStop!", "NeedMotion!");
		l.goTutorial = Add<Button>("goTutorial", t);
		l.noBuy = Go("noBuy", t);
		l.noCam = Go("noCam", t);
		return l;
	}

	// The "Game" scene; oldTutorial puts the Tutorial step where TaiChiTutorial is.
	public static LessonScene Game(bool oldTutorial) {
		LessonScene s = new LessonScene();
		Add<UICamera>("UICamera");
		Transform canvas = Add<CanvasScaler>("Canvas", null).transform;
		s.detector = Add<MotionDetector>("Detector", null);
		Add<ScreenShot>("ScreenShot", null);
		MainGameUI m = s.main = Add<MainGameUI>("MainGameUI", canvas);
		m.traning = Go("traning", m.transform);
		m.help = Go("help", m.transform);
		m.help.SetActive(false);
		PurchaseUI p = m.purchaseUI = Add<PurchaseUI>("Purchase", canvas);
		p.gameObject.AddComponent<CanvasScaler>();
		p.noCameraNotice = Go("noCamera", p.transform);
		p.notPaidNotice = Go("notPaid", p.transform);
		p.startButton = Add<Button>("start", p.transform);
		p.startButton.onClick.AddListener(p.StartGame);
		p.gameObject.SetActive(false);
		m.trainLayouts = new GameUILayout[3];
		// Three training layouts under "traning", all sharing the scene's one detector.
		for (int i = 0; i < 3; i++) m.trainLayouts[i] = Layout(i, m.traning.transform, s.detector);
		TutorialUI tu = Add<TutorialUI>("tutorialUI", m.transform);
		tu.title = Go("title", tu.transform);
		tu.gamename = Add<Text>("gamename", tu.transform);
		Add<Button>("play", tu.transform).onClick.AddListener(tu.Play);
		m.tutorialUIs = new[] { tu };
		// tutorialUIs and tutorialAspects run in parallel: the one tutorial UI has aspect 16/9 ≈
		// 1.78.
		m.tutorialAspects = new[] { 16f / 9 };
		m.frontVideo = Player("front", m.transform);
		m.frontVideo.gameObject.AddComponent<mainmoviectrl>();
		m.sideVideo = Player("side", m.transform);
		m.sideVideo.gameObject.AddComponent<sidemoviectrl>();
		m.tutorialVideo = Player("tutorialVideo", m.transform);
		m.helpVideo = Player("helpVideo", m.help.transform);
		GameUI ui = Add<GameUI>("GameUI", canvas);
		ui.mainGameUI = m;
		helpmoviectrl hm = m.helpVideo.gameObject.AddComponent<helpmoviectrl>();
		hm.gameUI = ui;
		hm.us = Add<Slider>("helpSlider", m.help.transform);
		// The help video's events go to its controller, which also holds the GameUI and its
		// slider.
		m.helpVideo.Events.AddListener(hm.OnVideoEvent);

		Transform rc = Add<CanvasScaler>("ResultCanvas", null).transform;
		// One ResultUI on its own root canvas, stored in both s.resultUI and ui.resultUI.
		ResultUI r = s.resultUI = ui.resultUI = Add<ResultUI>("ResultUI", rc);
		r.photoButtons = new ResultPhotoButton[3];
		for (int i = 0; i < 3; i++) {
			r.photoButtons[i] = Add<ResultPhotoButton>("photo" + i, r.transform);
			r.photoButtons[i].photo = Add<RawImage>("image", r.photoButtons[i].transform);
			r.photoButtons[i].select = Add<Toggle>("select", r.photoButtons[i].transform);
		}
		r.gifGameObject = Go("gif", r.transform);
		r.gifPlayer = r.gifGameObject.AddComponent<AnimatedGifPlayer>();
		r.gifUpload = Add<Toggle>("gifUpload", r.transform);
		r.score = Add<Text>("score", r.transform);
		r.date = Add<Text>("date", r.transform);
		r.time = Add<Text>("time", r.transform);
		r.calorie = Add<Text>("calorie", r.transform);
		r.rankTex = Add<RawImage>("rank", r.transform);
		// Ten rank textures in ascending order, from C- at index 0 to S at index 9.
		r.rankTexs = Textures("C-", "C", "C+", "B-", "B", "B+", "A-", "A", "A+", "S");
		r.paid = Go("paid", r.transform);
		r.commit = Add<Button>("commit", r.transform);
		r.commitText = Add<Text>("commitText", r.transform);
		r.gameObject.SetActive(false);

		GameObject gifCam = Go("GifCamera", null);
		// The gif camera renders into a 64×48 texture with a 16-bit depth buffer, and its Record
		// starts disabled.
		gifCam.AddComponent<Camera>().targetTexture = new RenderTexture(64, 48, 16);
		Record rec = gifCam.AddComponent<Record>();
		rec.enabled = false;

		// Flow: the FSM comes before the steps, so it is in "Tutorial" when TaiChiTutorial starts.
		Transform flow = Go("Flow", null).transform;
		Position pos = Add<Position>("Position", flow);
		pos.detector = s.detector;
		pos.gameUI = ui;
		s.fsm = Add<PlayMakerFSM>("FSM", flow);
		LogicalFlowAction tutorialStep;
		// Exactly one tutorial step is built. The FSM's "Tutorial" state wraps whichever one
		// tutorialStep holds.
		if (oldTutorial) {
			Tutorial t = s.tutorial = Add<Tutorial>("Tutorial", flow);
			t.TutorialUI = Go("tutorialPanel", canvas);
			t.TutorialUI.SetActive(false);
			t.gameNameText = Add<Text>("name", t.TutorialUI.transform);
			t.PauseUI = Dialog("tutorialPause", canvas);
			// Reads the old tutorial's start button back through the dialog's row.
			t.StartGame = t.PauseUI.transform.GetChild(0).GetChild(0).GetComponent<Button>();
			t.PauseUI.SetActive(false);
			t.tutorialVideo = m.tutorialVideo;
			tutorialStep = t;
		} else {
			TaiChiTutorial t = s.taiChi = Add<TaiChiTutorial>("TaiChiTutorial", flow);
			t.mainUI = m;
			t.tutorialUI = Go("taiChiPanel", canvas);
			t.tutorialUI.SetActive(false);
			t.pauseUI = Dialog("taiChiPause", canvas, "continue");
			// This runs before "start" and "back" are added, so the only Button found then is the
			// "continue" button.
			t.pauseUI.GetComponentInChildren<Button>().onClick.AddListener(t.OnPauseHide);
			t.pauseStartGame = Add<Button>("start", t.pauseUI.transform);
			t.pauseStartGame.onClick.AddListener(t.OnGoNext);
			Add<Button>("back", t.pauseUI.transform).onClick.AddListener(t.OnBackLobby);
			t.gameNameText = Add<Text>("name", t.tutorialUI.transform);
			t.pauseBg = Go("bg", t.pauseUI.transform).AddComponent<RectTransform>();
			t.pauseUI.SetActive(false);
			jindutiao b = s.bar = Add<jindutiao>("Progress", t.tutorialUI.transform);
			b.gameUI = ui;
			b.pauseUI = t;
			b.us = Add<Slider>("slider", b.transform);
			// Any change to the slider calls seek, whatever the new value is.
			b.us.onValueChanged.AddListener(v => b.seek());
			b.nowtime = Add<Text>("now", b.transform);
			b.remaintime = Add<Text>("remain", b.transform);
			b.jiaoxuebutton = Add<Button>("playPause", b.transform);
			b.jiaoxuebutton.image = b.jiaoxuebutton.gameObject.AddComponent<Image>();
			b.jiaoxuebutton.onClick.AddListener(b.pausejiaoxue);
			// Two blank sprites for the play/pause button.
			b.PlayAndPauseSprites = new[] { new Sprite(), new Sprite() };
			tutorialStep = t;
		}
		GameStart start = Add<GameStart>("GameStart", flow);
		Gaming gaming = s.gaming = Add<Gaming>("Gaming", flow);
		start.gaming = gaming;
		start.gameUI = ui;
		start.detector = s.detector;
		start.waterText = Add<Text>("water", canvas);
		start.frontVideoPath = start.sideVideoPath = start.tutorialVideoPath = ""; // serialized strings are never null
		gaming.gameUI = ui;
		gaming.gameStart = start;
		gaming.detector = s.detector;
		gaming.record = rec;
		// The goTutorial button of every layout calls gaming.GoHelp.
		foreach (GameUILayout l in m.trainLayouts) l.goTutorial.onClick.AddListener(gaming.GoHelp);
		Pause pause = s.pause = Add<Pause>("Pause", flow);
		pause.gameStart = start;
		pause.pause = Dialog("pausePanel", canvas);
		pause.pause.SetActive(false);
		// These are added after the dialog's row, so the "first" button keeps its path at child 0,
		// then child 0.
		pause.leftBtn = Add<Button>("left", pause.pause.transform);
		pause.rightBtn = Add<Button>("right", pause.pause.transform);
		pause.leftText = Add<Text>("leftText", pause.pause.transform);
		pause.rightText = Add<Text>("rightText", pause.pause.transform);
		pause.label = Add<Text>("label", pause.pause.transform);
		Add<Button>("settings", pause.pause.transform).onClick.AddListener(pause.Config);
		Result result = s.result = Add<Result>("Result", flow);
		result.gameUI = ui;
		result.gameStart = start;
		result.detector = s.detector;
		result.info = Add<Text>("info", rc);
		result.infoTex = Add<RawImage>("infoTex", rc);
		result.infoCam = Add<Camera>("infoCam", rc);
		result.infoResult = Add<RawImage>("infoResult", rc);
		result.resultTex = Textures("r0", "r1", "r2", "r3");
		// The listeners run in the order they were added: CommitButton first, then DoFinish.
		r.commit.onClick.AddListener(r.CommitButton);
		r.commit.onClick.AddListener(result.DoFinish);

		PlayMakerFSM f = s.fsm;
		// The flow runs Position, Tutorial, GameStart, Gaming, Result, End. Pause can be reached
		// only from Gaming, and Next from Pause also goes to End.
		f.AddState("Position", new LogicalFlowCaller(pos));
		f.AddState("Tutorial", new LogicalFlowCaller(tutorialStep));
		f.AddState("GameStart", new LogicalFlowCaller(start));
		f.AddState("Gaming", new LogicalFlowCaller(gaming));
		f.AddState("Pause", new LogicalFlowCaller(pause));
		f.AddState("Result", new LogicalFlowCaller(result));
		f.AddState("End");
		f.AddTransition("Position", "Next", "Tutorial");
		f.AddTransition("Tutorial", "Next", "GameStart");
		f.AddTransition("GameStart", "Next", "Gaming");
		f.AddTransition("Gaming", "Next", "Result");
		f.AddTransition("Gaming", "Pause", "Pause");
		f.AddTransition("Pause", "Next", "End");
		f.AddTransition("Result", "Next", "End");
		return s;
	}
}

// The lesson scene "Game", laid out as the Inspector wires it (the tests build it here too).
using System;
using OldMoatGames;
using privodex.fenvitix.fs;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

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

	static GameObject O(string name, Transform parent) {
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		return g;
	}

	static T C<T>(string name, Transform parent) where T : Component {
		return O(name, parent).AddComponent<T>();
	}

	// A dialog whose GetChild(0).GetChild(0) is the button selected first.
	static GameObject Dialog(string name, Transform parent) {
		GameObject d = O(name, parent);
		C<Button>("first", O("row", d.transform).transform);
		return d;
	}

	static Texture2D[] Textures(params string[] names) {
		return Array.ConvertAll(names, n => new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = n });
	}

	static MediaPlayer Player(string name, Transform parent) {
		return C<MediaPlayer>(name, parent);
	}

	static GameUILayout Layout(int mode, Transform parent, MotionDetector d) {
		GameUILayout l = C<GameUILayout>("layout" + mode, parent);
		Transform t = l.transform;
		O("background", t).AddComponent<RectTransform>();
		l.otherUserCam = O("otherUserCam", t).AddComponent<RawImage>();
		l.userCam = O("userCam", t).AddComponent<RawImage>();
		l.otherUserCam.gameObject.AddComponent<RectTransform>();
		l.userCam.gameObject.AddComponent<RectTransform>();
		l.title = O("title", t);
		l.videoMask = C<RawImage>("videoMask", t);
		l.camMask = C<RawImage>("camMask", t);
		l.gameName = C<Text>("gameName", t);
		l.similar = C<Text>("similar", t);
		l.time = C<Text>("time", t);
		l.segmentTime = C<Image>("segmentTime", t);
		l.SimilarRightGameObject = new GameObject[3];
		l.realTimeSimilarRight = new Image[3];
		for (int i = 0; i < 3; i++) l.realTimeSimilarRight[i] = (l.SimilarRightGameObject[i] = O("bar" + i, t)).AddComponent<Image>();
		l.tip = C<Tip>("tip", t);
		l.tip.detector = d;
		l.tip.fsm = O("tipPanel", l.tip.transform);
		l.tip.texture = C<RawImage>("tipImage", l.tip.transform);
		l.tip.tex = Textures("Improve", "Normal", "Good", "Excellent", "NeedStop", "NeedMotion");
		l.tip.FightingTexture2Ds = Textures("Improve!", "Normal!", "Good!", "Excellent!", "NeedStop!", "NeedMotion!");
		l.goTutorial = C<Button>("goTutorial", t);
		l.noBuy = O("noBuy", t);
		l.noCam = O("noCam", t);
		return l;
	}

	// The "Game" scene; oldTutorial puts the Tutorial step where TaiChiTutorial is.
	public static LessonScene Game(bool oldTutorial) {
		LessonScene s = new LessonScene();
		Transform canvas = C<CanvasScaler>("Canvas", null).transform;
		s.detector = C<MotionDetector>("Detector", null);
		C<ScreenShot>("ScreenShot", null);
		MainGameUI m = s.main = C<MainGameUI>("MainGameUI", canvas);
		m.traning = O("traning", m.transform);
		m.help = O("help", m.transform);
		m.help.SetActive(false);
		PurchaseUI p = m.purchaseUI = C<PurchaseUI>("Purchase", canvas);
		p.gameObject.AddComponent<CanvasScaler>();
		p.noCameraNotice = O("noCamera", p.transform);
		p.notPaidNotice = O("notPaid", p.transform);
		p.startButton = C<Button>("start", p.transform);
		p.startButton.onClick.AddListener(p.StartGame);
		p.gameObject.SetActive(false);
		m.trainLayouts = new GameUILayout[3];
		for (int i = 0; i < 3; i++) m.trainLayouts[i] = Layout(i, m.traning.transform, s.detector);
		TutorialUI tu = C<TutorialUI>("tutorialUI", m.transform);
		tu.title = O("title", tu.transform);
		tu.gamename = C<Text>("gamename", tu.transform);
		m.tutorialUIs = new[] { tu };
		m.tutorialAspects = new[] { 16f / 9 };
		m.frontVideo = Player("front", m.transform);
		m.frontVideo.gameObject.AddComponent<mainmoviectrl>();
		m.sideVideo = Player("side", m.transform);
		m.sideVideo.gameObject.AddComponent<sidemoviectrl>();
		m.tutorialVideo = Player("tutorialVideo", m.transform);
		m.helpVideo = Player("helpVideo", m.help.transform);
		GameUI ui = C<GameUI>("GameUI", canvas);
		ui.mainGameUI = m;
		helpmoviectrl hm = m.helpVideo.gameObject.AddComponent<helpmoviectrl>();
		hm.gameUI = ui;
		hm.us = C<Slider>("helpSlider", m.help.transform);
		m.helpVideo.Events.AddListener(hm.OnVideoEvent);

		Transform rc = C<CanvasScaler>("ResultCanvas", null).transform;
		ResultUI r = s.resultUI = ui.resultUI = C<ResultUI>("ResultUI", rc);
		r.photoButtons = new ResultPhotoButton[3];
		for (int i = 0; i < 3; i++) {
			r.photoButtons[i] = C<ResultPhotoButton>("photo" + i, r.transform);
			r.photoButtons[i].photo = C<RawImage>("image", r.photoButtons[i].transform);
			r.photoButtons[i].select = C<Toggle>("select", r.photoButtons[i].transform);
		}
		r.gifGameObject = O("gif", r.transform);
		r.gifPlayer = r.gifGameObject.AddComponent<AnimatedGifPlayer>();
		r.gifUpload = C<Toggle>("gifUpload", r.transform);
		r.score = C<Text>("score", r.transform);
		r.date = C<Text>("date", r.transform);
		r.time = C<Text>("time", r.transform);
		r.calorie = C<Text>("calorie", r.transform);
		r.rankTex = C<RawImage>("rank", r.transform);
		r.rankTexs = Textures("C-", "C", "C+", "B-", "B", "B+", "A-", "A", "A+", "S");
		r.paid = O("paid", r.transform);
		r.commit = C<Button>("commit", r.transform);
		r.commitText = C<Text>("commitText", r.transform);
		r.gameObject.SetActive(false);

		GameObject gifCam = O("GifCamera", null);
		gifCam.AddComponent<Camera>().targetTexture = new RenderTexture(64, 48, 16);
		Record rec = gifCam.AddComponent<Record>();
		rec.enabled = false;

		// Flow: the FSM comes before the steps, so it is in "Tutorial" when TaiChiTutorial starts.
		Transform flow = O("Flow", null).transform;
		Position pos = C<Position>("Position", flow);
		pos.detector = s.detector;
		pos.gameUI = ui;
		s.fsm = C<PlayMakerFSM>("FSM", flow);
		LogicalFlowAction tutorialStep;
		if (oldTutorial) {
			Tutorial t = s.tutorial = C<Tutorial>("Tutorial", flow);
			t.TutorialUI = O("tutorialPanel", canvas);
			t.TutorialUI.SetActive(false);
			t.gameNameText = C<Text>("name", t.TutorialUI.transform);
			t.PauseUI = Dialog("tutorialPause", canvas);
			t.StartGame = t.PauseUI.transform.GetChild(0).GetChild(0).GetComponent<Button>();
			t.PauseUI.SetActive(false);
			t.tutorialVideo = m.tutorialVideo;
			tutorialStep = t;
		} else {
			TaiChiTutorial t = s.taiChi = C<TaiChiTutorial>("TaiChiTutorial", flow);
			t.mainUI = m;
			t.tutorialUI = O("taiChiPanel", canvas);
			t.tutorialUI.SetActive(false);
			t.pauseUI = Dialog("taiChiPause", canvas);
			t.pauseStartGame = C<Button>("start", t.pauseUI.transform);
			t.gameNameText = C<Text>("name", t.tutorialUI.transform);
			t.pauseBg = O("bg", t.pauseUI.transform).AddComponent<RectTransform>();
			t.pauseUI.SetActive(false);
			jindutiao b = s.bar = C<jindutiao>("Progress", t.tutorialUI.transform);
			b.gameUI = ui;
			b.pauseUI = t;
			b.us = C<Slider>("slider", b.transform);
			b.nowtime = C<Text>("now", b.transform);
			b.remaintime = C<Text>("remain", b.transform);
			b.jiaoxuebutton = C<Button>("playPause", b.transform);
			b.jiaoxuebutton.image = b.jiaoxuebutton.gameObject.AddComponent<Image>();
			b.PlayAndPauseSprites = new[] { new Sprite(), new Sprite() };
			tutorialStep = t;
		}
		GameStart start = C<GameStart>("GameStart", flow);
		Gaming gaming = s.gaming = C<Gaming>("Gaming", flow);
		start.gaming = gaming;
		start.gameUI = ui;
		start.detector = s.detector;
		start.waterText = C<Text>("water", canvas);
		start.frontVideoPath = start.sideVideoPath = start.tutorialVideoPath = ""; // serialized strings are never null
		gaming.gameUI = ui;
		gaming.gameStart = start;
		gaming.detector = s.detector;
		gaming.record = rec;
		Pause pause = s.pause = C<Pause>("Pause", flow);
		pause.gameStart = start;
		pause.pause = Dialog("pausePanel", canvas);
		pause.pause.SetActive(false);
		pause.leftBtn = C<Button>("left", pause.pause.transform);
		pause.rightBtn = C<Button>("right", pause.pause.transform);
		pause.leftText = C<Text>("leftText", pause.pause.transform);
		pause.rightText = C<Text>("rightText", pause.pause.transform);
		pause.label = C<Text>("label", pause.pause.transform);
		Result result = s.result = C<Result>("Result", flow);
		result.gameUI = ui;
		result.gameStart = start;
		result.detector = s.detector;
		result.info = C<Text>("info", rc);
		result.infoTex = C<RawImage>("infoTex", rc);
		result.infoCam = C<Camera>("infoCam", rc);
		result.infoResult = C<RawImage>("infoResult", rc);
		result.resultTex = Textures("r0", "r1", "r2", "r3");

		PlayMakerFSM f = s.fsm;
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

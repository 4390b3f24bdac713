// The host's part for the lesson tests: an installed video course, and the "Loading", "Game" and "Main"
// scenes with their objects wired as the Inspector would.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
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
}

static class LessonRig {
	public const string Md5 = "0123456789abcdef0123456789abcdef";
	// The scene the last load of "Game" built.
	public static LessonScene Scene;

	// Segments of the 8 s routine in three groups; help replays each one's part of the 60 s tutorial.
	const string Segments = "[{\"startTime\":0,\"endTime\":2,\"name\":\"A\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,\"group\":1,\"tutorialStart\":10,\"tutorialEnd\":12},"
		+ "{\"startTime\":2,\"endTime\":4,\"name\":\"B\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,\"group\":2,\"tutorialStart\":20,\"tutorialEnd\":22},"
		+ "{\"startTime\":4,\"endTime\":8,\"name\":\"C\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,\"group\":3,\"tutorialStart\":30,\"tutorialEnd\":32}]";

	public static void Reset() {
		MotionRig.Reset();
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", MotionRig.Frames(8, MotionRig.Player));
		GameConfig.screenMode = GameConfig.ScreenMode.Two;
		GameConfig.tipMode = GameConfig.TipMode.Smart;
		GameConfig.usegif = GameConfig.enableUseGif = GameConfig.enableUpload = true;
		GameStart.currPackage = null;
		BrarezaSetting.instance._currUser = new User("tok", "learner");
		EngineHost.RegisterScene("Loading", () => new GameObject("Loading").AddComponent<Loading>());
		EngineHost.RegisterScene("Main", () => new GameObject("Lobby"));
		EngineHost.RegisterScene("NewGameUI", () => {});
	}

	// A video course as GameManager finds it installed (GameInstall/<md5>/: package.json, MP4s holding only
	// moov/mvhd, the trainer's record and segments) and its catalogue entry, paid or not.
	public static DownloadableGame Install(bool paid, int type = 4) {
		string dir = Application.persistentDataPath + "/GameInstall/" + Md5;
		Directory.CreateDirectory(dir);
		Mp4(dir + "/main.mp4", 8);
		Mp4(dir + "/side.mp4", 8);
		Mp4(dir + "/tutorial.mp4", 60);
		File.WriteAllText(dir + "/Version.txt", "1.0");
		File.WriteAllText(dir + "/segments.json", Segments);
		NativeCamera.ImageArray rec = new NativeCamera.ImageArray(new NativeCamera.Size(40, 30), 2);
		Texture2D t = new Texture2D(40, 30, TextureFormat.RGBA32, false);
		Color32[] px = new Color32[1200];
		for (int k = 0; k < 16; k++) {
			for (int i = 0; i < px.Length; i++) px[i] = MotionRig.Player(k, i % 40 * 4, (29 - i / 40) * 4) ? new Color32(255, 255, 255, 255) : new Color32(0, 0, 0, 255);
			t.SetPixels32(px);
			rec.addImage(t);
		}
		rec.save(dir + "/record.bytes");
		File.WriteAllText(dir + "/package.json", "{\"name\":\"晨练\",\"code\":\"C100\",\"tutorial\":{\"front\":\"tutorial.mp4\"},"
			+ "\"training\":{\"front\":\"main.mp4\",\"side\":\"side.mp4\",\"record\":\"record.bytes\",\"segments\":\"segments.json\"},\"photoTimeGroup\":[[1],[2],[3]]}");
		InstalledGame ig = new InstalledGame { md5 = Md5, name = "晨练", version = 1 };
		ig.gameID.Add("L100");
		GameManager.installGames.Clear();
		GameManager.installGames[Md5] = ig;
		DownloadableGame g = new DownloadableGame(new Hashtable { { "name", "晨练" }, { "code", "C100" }, { "id", "101" }, { "layout_id", "L100" },
			{ "md5", Md5 }, { "paid", paid }, { "type", type }, { "version", 1 }, { "param", "time=1&fitnessType=x" } });
		GameManager.gamelist.Clear();
		GameManager.gamelist["课程"] = new List<DownloadableGame> { g };
		return g;
	}

	static void Mp4(string path, int seconds) {
		byte[] b = new byte[36];
		BinaryPrimitives.WriteInt32BigEndian(b, 36);
		Encoding.ASCII.GetBytes("moov").CopyTo(b, 4);
		BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(8), 28);
		Encoding.ASCII.GetBytes("mvhd").CopyTo(b, 12);
		BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(28), 1000);
		BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(32), seconds * 1000);
		File.WriteAllBytes(path, b);
	}

	// Installs the course and starts it as the lobby does (UIGameListItem.LoadNext), in the given mode.
	public static LessonScene Play(bool paid, GameMode.GameModeType mode, bool oldTutorial = false) {
		DownloadableGame g = Install(paid);
		EngineHost.RegisterScene("Game", () => Scene = Game(oldTutorial));
		GameMode.gameMode = mode;
		Loading.loadGameCode = g.layoutID;
		Loading.gameMD5 = g.md5;
		Loading.myGameCode = g.code;
		Loading.LoadLevel("Game");
		EngineHost.RunFor(0.5f);
		return Scene;
	}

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
	static LessonScene Game(bool oldTutorial) {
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

	// A lobby tile of the catalogue with the widgets SetGame fills.
	public static UIGameListItem Item(DownloadableGame g) {
		UIGameListItem it = new GameObject("item").AddComponent<UIGameListItem>();
		Transform t = it.transform;
		it.textLabel = C<UILabel>("label", t);
		it.mainTexture = C<UITexture>("image", t);
		it.cornerTexture = C<UITexture>("corner", t);
		it.star = C<UILabel>("star", t);
		it.download = O("download", t);
		it.infopic = C<UITexture>("infopic", t);
		O("exit", it.infopic.transform);
		it.infopage = O("infopage", t);
		C<UITexture>("BluriningTexture", O("GameObject", it.infopage.transform).transform);
		it.SetGame(g);
		return it;
	}
}

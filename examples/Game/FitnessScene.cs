// The fitness scenes, laid out as the Inspector wires them (the tests build them here too): "NewGameUI", the
// common UI and flow, and a level (in the game, a course's FitnessGame or ExerciseGame bundle scene): the
// Exercise's, or the hand-wave game's.
using System;
using HutongGames.PlayMaker;
using OldMoatGames;
using privodex.fenvitix.fs;
using QUARORIO_EXERCISE;
using TorraLor;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Collects the components a build creates so that tests can reach them through fields. Each
/// builder method returns this so calls can be chained. Fields that no builder method filled stay
/// null: exercise stays null after Level(false, …), and control stays null unless HandWave ran.
/// </summary>
public class FitnessScene {
	// A PlayMaker action that runs a call when its state is entered (the pause dialog's FSM calls ShowPause; the
	// flow ends the calibration).
	class Call : FsmStateAction {
		/// <summary>
		/// OnEnter runs this call every time the state is entered, not only the first time.
		/// </summary>
		Action a;
		public Call(Action a) { this.a = a; }
		public override void OnEnter() { a(); }
	}

	public receiveUIEvent events;
	public QUARORIO_GAME1.soundControl sound;
	public Exercise_Control exercise;
	public PlayMakerFSM fsm;
	public FitnessGameLogical game;
	public AdjustLeft left;
	public AdjustRight right;
	public FitnessGaming gaming;
	public FitnessResult result;
	public FitnessResultUI resultUI;
	public PurchaseUI purchase;
	public Transform level;
	public mycontrol control;

	// A level (ex: the Exercise's): its link objects, its camera plane (under "hitcon"), its sound.
	public FitnessScene Level(bool ex, AudioClip clip) {
		// These objects have no parent, so they sit at the scene root beside the objects NewGameUI
		// builds.
		events = Add<receiveUIEvent>("receiveUIEvent");
		level = Go("hitcon").transform;
		Go("WebCamera", level).AddComponent<MeshRenderer>();
		Add<Refactoring.uiControl>("MainControl");
		sound = Add<QUARORIO_GAME1.soundControl>("soundControl");
		sound.bgm = sound.gameObject.AddComponent<AudioSource>();
		sound.effect = sound.gameObject.AddComponent<AudioSource>();
		// Both clip lists are the same two-element array of one clip, so index 0 or 1 of either
		// list plays that clip, and changing one list changes the other.
		sound.bgClips = sound.effectClips = new[] { clip, clip };
		// Only the Exercise's level gets Exercise_Control, with its camera view and count label.
		if (ex) {
			exercise = Add<Exercise_Control>("Exercise_UI");
			exercise.cameraView = Add<RawImage>("view");
			exercise.countLabel = Add<Text>("count");
		}
		return this;
	}

	// The hand-wave game's level (the "FitnessGame" bundle scene of "hitcon"): its control puts up the target (kept
	// inactive under "targets") in the middle and on the left in turn; a target's two surfaces fade in and out.
	public FitnessScene HandWave(AudioClip clip) {
		// Built on Level(false, …), so this level has no Exercise_Control.
		Level(false, clip);
		// Finds the "MainControl" object that Level has just created, so Level must run first.
		control = GameObject.Find("MainControl").AddComponent<mycontrol>();
		control.soundcontrol = sound;
		// The two places the control puts the target: x = 0 is the middle and x = -5 is the left,
		// both at height 20.
		control.places = new[] { new Vector3(0, 20, 0), new Vector3(-5, 20, 0) };
		Transform targets = Go("targets", level).transform;
		handcontrol t = control.target = Go("target", targets, false).AddComponent<handcontrol>();
		t.hand_eff = Go("effect", targets, false);
		t.time_stay = 3;
		// Two separate materials from the same shader, so changing one does not change the other.
		t.m_diff = new Material(Shader.Find("Unlit/Texture"));
		t.m_outside = new Material(Shader.Find("Unlit/Texture"));
		t.ani = Add<Animation>("ani", t.transform).gameObject;
		t.control = control.gameObject;
		t.surfaces = new GameObject[2];
		// Each surface gets two changeALPHA_once components. The first keeps its default settings,
		// and the second is set to go from 1 to 0, which fades the surface out.
		for (int i = 0; i < 2; i++) {
			t.surfaces[i] = Add<MeshRenderer>("surface" + i, t.transform).gameObject;
			t.surfaces[i].AddComponent<changeALPHA_once>();
			changeALPHA_once fadeOut = t.surfaces[i].AddComponent<changeALPHA_once>();
			fadeOut.from = 1;
			fadeOut.to = 0;
		}
		return this;
	}

	public FitnessScene NewGameUI() {
		Add<UICamera>("UICamera");
		Transform canvas = Add<CanvasScaler>("Canvas").transform;
		// Every flow step and the main FSM live on this one object.
		GameObject logic = Go("FitnessLogic");
		fsm = logic.AddComponent<PlayMakerFSM>();
		game = logic.AddComponent<FitnessGameLogical>();
		game.GifWaterText = Add<Text>("gifWater", canvas);
		game.profildImage = Add<RawImage>("profile", canvas);
		Camera gifCam = Add<Camera>("GifCamera");
		// Recording starts disabled, and the gif camera is shared with both game and gaming.
		gifCam.gameObject.AddComponent<Record>().enabled = false;
		game.gifCamera = gifCam;
		game.finalCamRoot = Add<UIRoot>("finalCamRoot");

		purchase = Add<PurchaseUI>("Purchase", canvas);
		purchase.noCameraNotice = Go("noCamera", purchase.transform);
		purchase.notPaidNotice = Go("notPaid", purchase.transform);
		purchase.startButton = Add<Button>("start", purchase.transform);
		// The start button is wired before the purchase panel is hidden, so the listener is there
		// when the panel is shown later.
		purchase.startButton.onClick.AddListener(purchase.StartGame);
		purchase.gameObject.SetActive(false);
		Image ring = Add<Image>("ring", canvas);
		left = logic.AddComponent<AdjustLeft>();
		right = logic.AddComponent<AdjustRight>();
		game.adjustRight = right;
		left.purchaseUI = purchase;
		// Left and right share the circle, the main UI, the hands, the particle, the ring and the
		// arrow, so the same objects carry over from the left calibration to the right one.
		left.circle = right.circle = Go("circle", canvas);
		left.mainUI = right.mainUI = Go("mainUI", canvas);
		left.levelup = Go("levelup", canvas);
		left.right = Go("rightHint", canvas);
		right.right = Add<Image>("right", canvas);
		left.peopleAniLeftHand = right.peopleAniLeftHand = Add<Image>("leftHand", canvas);
		left.peopleAniRightHand = right.peopleAniRightHand = Add<Image>("rightHand", canvas);
		// The particle sits at the scene root rather than under the canvas.
		left.CircleParticle2 = right.CircleParticle2 = Go("particle", null, false);
		left.circleCircle = right.circleCircle = ring;
		left.arrow = right.arrow = Go("arrow", canvas).transform;
		right.cameraTexture = Add<UITexture>("camTex", canvas);

		gaming = logic.AddComponent<FitnessGaming>();
		gaming.mainUI = Go("gameUI", canvas);
		gaming.topUI = Go("topUI", canvas, false);
		gaming.GifCamera = gifCam.gameObject;
		gaming.levelUp = Add<LevelUp>("levelUp", canvas);
		gaming.levelUp.label = Add<Text>("levelUpText", canvas);
		gaming.scoreUI = Add<ScoreUI>("score", canvas);
		// Each label is on the same object as the component that uses it.
		gaming.scoreUI.scoreLabel = gaming.scoreUI.gameObject.AddComponent<Text>();
		gaming.timeUI = Add<TimeUI>("time", canvas);
		gaming.timeUI.timeLabel = gaming.timeUI.gameObject.AddComponent<Text>();
		gaming.levelUI = Add<LevelUI>("level", canvas);
		gaming.levelUI.levelLabel = gaming.levelUI.gameObject.AddComponent<Text>();
		gaming.progress = Add<Slider>("progress", canvas);
		gaming.progress.fillRect = Add<Image>("fill", gaming.progress.transform).gameObject.AddComponent<RectTransform>();

		FitnessPause pause = Add<FitnessPause>("Pause", canvas);
		pause.pauseUI = Go("pauseUI", canvas, false);
		pause.Levelup = Add<UIPanel>("levelPanel", canvas);
		PlayMakerFSM dialog = pause.gameObject.AddComponent<PlayMakerFSM>();
		// The dialog starts in Idle. Its first Next enters Show, which calls ShowPause, and then
		// Next alternates between Shown and Show, so ShowPause runs again on every second Next.
		dialog.AddState("Idle");
		dialog.AddState("Show", new Call(pause.ShowPause));
		dialog.AddState("Shown");
		dialog.AddTransition("Idle", "Next", "Show");
		dialog.AddTransition("Show", "Next", "Shown");
		dialog.AddTransition("Shown", "Next", "Show");

		result = logic.AddComponent<FitnessResult>();
		result.waterText = Add<Text>("waterText", canvas);
		result.waterImage = Add<RawImage>("waterImage", canvas);
		result.waterCamera = Add<Camera>("waterCamera", Go("waterRig", null, false).transform);
		// One FitnessResultUI object is held in both result.FitnessResultUi and the resultUI
		// field.
		resultUI = result.FitnessResultUi = Go("ResultUI", canvas, false).AddComponent<FitnessResultUI>();
		Transform r = resultUI.transform;
		resultUI.photos = new ResultPhotoButton[3];
		// Three photo slots, each with its RawImage and selection Toggle on the slot's own object.
		for (int i = 0; i < 3; i++) {
			resultUI.photos[i] = Add<ResultPhotoButton>("photo" + i, r);
			resultUI.photos[i].photo = resultUI.photos[i].gameObject.AddComponent<RawImage>();
			resultUI.photos[i].select = resultUI.photos[i].gameObject.AddComponent<Toggle>();
		}
		resultUI.gifPlayer = Add<AnimatedGifPlayer>("gif", r);
		resultUI.gifUpload = Add<Toggle>("gifUpload", r);
		resultUI.gifGameObject = resultUI.gifPlayer.gameObject;
		// Four blank level sprites and two blank plus sprites, with a single rank item below.
		resultUI.levelSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		resultUI.PlusSprites = new[] { new Sprite(), new Sprite() };
		resultUI.timeLabel = Add<Text>("timeLabel", r);
		resultUI.scoreLabel = Add<Text>("scoreLabel", r);
		resultUI.calorieLabel = Add<Text>("calorieLabel", r);
		resultUI.rankItems = new[] { new FitnessResultUI.RankItem { level = Add<Image>("rank", r), plus = Add<Image>("plus", r) } };
		Button commit = Add<Button>("commit", r);
		// Clicking commit runs result.Commit.
		commit.onClick.AddListener(result.Commit);
		resultUI.commitButton = commit.gameObject;
		resultUI.commitButtonLabel = resultUI.commitButton.AddComponent<Text>();

		// The flow runs Start, AdjustLeft, AdjustRight, AdjustEnd, Gaming, then Result. Pause can
		// be reached from AdjustLeft, AdjustRight and Gaming, and Next from Pause leads to Quit.
		// Result and Quit have no outgoing transitions here.
		fsm.AddState("Start");
		fsm.AddState("AdjustLeft", new LogicalFlowCaller(left));
		fsm.AddState("AdjustRight", new LogicalFlowCaller(right));
		// The right ring's end (an animation event in the game) ends the calibration.
		fsm.AddState("AdjustEnd", new Call(() => { game.endDisappearRight(); fsm.SendEvent("Next"); }));
		fsm.AddState("Gaming", new LogicalFlowCaller(gaming));
		fsm.AddState("Result", new LogicalFlowCaller(result));
		fsm.AddState("Pause", new LogicalFlowCaller(pause));
		fsm.AddState("Quit");
		fsm.AddTransition("Start", "Next", "AdjustLeft");
		fsm.AddTransition("AdjustLeft", "Next", "AdjustRight");
		fsm.AddTransition("AdjustLeft", "Pause", "Pause");
		fsm.AddTransition("AdjustRight", "Next", "AdjustEnd");
		fsm.AddTransition("AdjustRight", "Pause", "Pause");
		fsm.AddTransition("AdjustEnd", "Next", "Gaming");
		fsm.AddTransition("Gaming", "Result", "Result");
		fsm.AddTransition("Gaming", "Pause", "Pause");
		fsm.AddTransition("Pause", "Next", "Quit");
		return this;
	}
}

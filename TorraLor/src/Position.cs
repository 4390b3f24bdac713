/*
 * Passes straight through its flow step, because OnEnter calls base.OnEnter and then GoNext at
 * once. The motion detector is set up in Awake with the configured camera index and a 4:3 ratio,
 * and released in OnDestroy.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class Position : LogicalFlowAction
{
	public string frontVideoPath;
	public string sideVideoPath;
	public AudioClip audioClip;
	public Texture2D gameName;
	public Gaming gaming;
	public GameUI gameUI;
	public MotionDetector detector;
	public GamePackage package;
	public bool isStart = false;
	public bool isHorizon = false;
	public float okTime = 0f;
	
	public override void OnEnter()
	{
		base.OnEnter();
		GoNext();
		return;
	}
	
	void Awake()
	{
		detector.Init(GameConfig.currCameraIndex, null, 4f / 3f, null, null);
		return;
	}
	
	void OnDestroy()
	{
		if (GameMode.gameMode == GameMode.GameModeType.Train)
		{
			// Detection is ended only in Train mode, while Fini runs in every mode.
			detector.EndDetect();
		}
		detector.Fini();
	}
	
	void doStart()
	{
	}
	
	void doPositionHorizon()
	{
	}
	
	void enableStart()
	{
		isStart = true;
	}
	
	void doPositionVertical()
	{
		return;
	}

	public override void OnUpdate()
	{
		return;
	}
}

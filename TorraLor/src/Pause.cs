/*
 * Pauses playback while the flow is in this state and resumes it on exit. OnEnter pauses the
 * front, side and tutorial videos, shows the dialog and wires its two buttons by game mode, and
 * OnExit undoes each of those steps. Resume returns the state machine to its previous state. Exit
 * either advances the flow or leaves for the Main scene, and Dotrain reloads the Game scene in
 * Train mode. The static goNext chooses Exit's path, and leaving in Train mode also submits a
 * zero-score record through doSimpleCommit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using System.Collections;

public class Pause : LogicalFlowAction
{
	public GameStart gameStart;
	GameObject selObj;
	/// <summary>
	/// Shared by every instance; when true, Exit stops playback and advances the flow without
	/// loading the Main scene or submitting a record.
	/// </summary>
	public static bool goNext = false;
	
	public Button leftBtn;
	public Button rightBtn;
	public Text leftText;
	public Text rightText;
	public GameObject pause;
	public Text label;

	
	public override void OnEnter()
	{
		// A video is paused only if its object is active, it is playing and the matching path on
		// gameStart is non-empty; the side video also needs three-screen mode. OnExit resumes the
		// videos with the same checks inverted.
		MainGameUI main = gameStart.gameUI.mainGameUI;
		if (main.frontVideo.gameObject.activeInHierarchy && main.frontVideo.Control.IsPlaying() && gameStart.frontVideoPath.Length > 0)
		{
			main.frontVideo.Pause();
		}
		if (GameConfig.screenMode == GameConfig.ScreenMode.Three &&
			main.sideVideo.gameObject.activeInHierarchy && main.sideVideo.Control.IsPlaying() && gameStart.sideVideoPath.Length > 0)
		{
			main.sideVideo.Pause();
		}
		if (main.tutorialVideo.gameObject.activeInHierarchy && main.tutorialVideo.Control.IsPlaying() && gameStart.tutorialVideoPath.Length > 0)
		{
			main.tutorialVideo.Pause();
		}
		
		// label is optional, and the text chosen depends only on whether the mode is Train.
		if (label)
		{
			label.text = GameMode.gameMode == GameMode.GameModeType.Train ? "课程锻炼暂停中" : "观看视频暂停中";
		}
		
		// PushSelection here is matched by PopSelection in OnExit, which pops only while the dialog
		// is shown.
		if (pause && PauseConfig.showPause)
		{
			UICamera.PushSelection(gameObject);
			pause.SetActive(true);
			// Gives focus to the Button on the first child of the dialog's first child.
			pause.transform.GetChild(0).GetChild(0).GetComponent<Button>().Select();
		}
		
		// Listeners are cleared before rewiring so that entering the state again does not stack a
		// second handler on the same button. In a mode other than Train or Tutorial, both buttons
		// end up with no handler and keep their previous text.
		leftBtn.onClick.RemoveAllListeners();
		rightBtn.onClick.RemoveAllListeners();
		if (GameMode.gameMode == GameMode.GameModeType.Train)
		{
			leftBtn.onClick.AddListener(Resume);
	        leftText.text = "继续锻炼";
			
			rightBtn.onClick.AddListener(Exit);
	        rightText.text = "退出锻炼";
		}
		
		if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
		{
			leftBtn.onClick.AddListener(Exit);
	        leftText.text = "返回大厅";
			
			rightBtn.onClick.AddListener(Dotrain);
	        rightText.text = "开始锻炼";
		}
		
		base.OnEnter();
		
		// This runs after base.OnEnter; with no training front video, the right button, which
		// starts training in Tutorial mode, is made non-interactable.
		if (string.IsNullOrEmpty(gameStart.package.training.front))
		{
			rightBtn.interactable = false;
		}
	}
	
	public override void OnExit()
	{
		// Resetting showPause means a caller that cleared it suppresses the dialog for one pause
		// only.
		PauseConfig.showPause = true;
		// The dialog is hidden and the selection popped only if the dialog is shown, so a pause
		// entered with showPause false pops nothing.
		if (pause && pause.activeSelf)
		{
			pause.SetActive(false);
			UICamera.PopSelection();
		}
		// Unlike OnEnter, each video reference is null-checked here; a video is restarted only if
		// it is active, stopped and backed by a non-empty path.
		MainGameUI main = gameStart.gameUI.mainGameUI;
		if (main.tutorialVideo && main.tutorialVideo.gameObject.activeInHierarchy && !main.tutorialVideo.Control.IsPlaying() && gameStart.tutorialVideoPath.Length > 0)
		{
			main.tutorialVideo.Play();
		}
		if (main.frontVideo && main.frontVideo.gameObject.activeInHierarchy && !main.frontVideo.Control.IsPlaying() && gameStart.frontVideoPath.Length > 0)
		{
			main.frontVideo.Play();
		}
		if (main.sideVideo && GameConfig.screenMode == GameConfig.ScreenMode.Three &&
			main.sideVideo.gameObject.activeInHierarchy && !main.sideVideo.Control.IsPlaying() && gameStart.sideVideoPath.Length > 0)
		{
			main.sideVideo.Play();
		}
		
		base.OnExit();
	}
	
	public void DoPause()
	{
		// Sends the Pause event to fsmTarget; which state that event leads to is defined in that
		// state machine.
		fsmTarget.SendEvent("Pause");
	}
	
	public void Resume()
	{
		// Leaving for the previous state runs OnExit here, which hides the dialog and restarts the
		// paused videos.
		fsmTarget.Fsm.GotoPreviousState();
	}

	public void Config()
	{
		ConfigDialog.instance.Show();
	}
	
	public void Exit()
	{
		// With goNext set, playback stops and the flow advances without a scene load. Otherwise
		// Train mode also stops, advances and starts the record submission, and every path without
		// goNext loads Main.
		if (goNext){
			gameStart.StopAll();
			GoNext();
		}else {
		    if(GameMode.gameMode == GameMode.GameModeType.Train)
		    {
				gameStart.StopAll();
				GoNext();
				StartCoroutine(doSimpleCommit());
			}
			Loading.LoadLevel("Main");
		}
	}
	
	/// <summary>
	/// Builds a record with zero score and zero calorie for the current user and queues it after
	/// one frame. gameTime is the whole minutes of Gaming.instance.gametime: the cast happens
	/// before the division, so 150.7 seconds gives 150 / 60 = 2.
	/// </summary>
	IEnumerator doSimpleCommit()
	{
		//已经登录了
		string tokens = BrarezaSetting.currUser.token;
		string gameName = "A2";
		string evtID = string.Empty;
		
		int gameTime = (int)Gaming.instance.gametime / 60;
		
		// The game code from GameManager replaces the default name before the name is used in the
		// record and the signature.
		DownloadableGame g = GameManager.GetGameInfo(Loading.loadGameCode);
		gameName = g.code;
		//设置时间
		System.DateTime n = System.DateTime.Now;
		string prefix = "AM";
		// Converts to a 12-hour clock: hour 0 becomes 12 AM, 12 stays 12 PM, and 13 to 23 lose 12
		// and take PM, so 15:07:09 is formatted as 03:07:09 PM after the zero-padded date.
		int hour = n.Hour;
		if (hour == 0)
		{
			hour = 12;
			prefix = "AM";
		}
		else if (hour == 12)
		{
			prefix = "PM";
		}
		else if (hour > 12)
		{
			hour -= 12;
			prefix = "PM";
		}
		string now = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2} {6}", 
				n.Year, n.Month, n.Day, hour, n.Minute, n.Second, prefix);
		
		string remark = string.Format("认真的观看了{0}教学视频，马上又要跃跃欲试去拿个高分啦", gameName);
		
		// key and playDateTime both take the formatted time. The signature is built from the same
		// zero score and calorie, the minutes, the time twice, the game code and the token.
		GameResult result = new GameResult
		{
			user = BrarezaSetting.currUser.username,
			playDateTime = now,
			gameName = gameName,
			gameTime = gameTime,
			gameScore = 0,
			calorie = 0,
			key = now, 
			isWatchVideo = false,
			token = tokens, 
			eventID = evtID,
			sign = ResultCommiter.signParam("0", gameTime.ToString(), "0", now, now, gameName, tokens)
		};
		yield return new WaitForEndOfFrame();
		
		ResultCommiter.instance.AddResult(result);
	}

	/// <summary>
	/// Sets the global mode to Train before loading the Game scene, so code that checks GameMode
	/// sees Train from then on.
	/// </summary>
	public void Dotrain()
	{
		GameMode.gameMode = GameMode.GameModeType.Train;
		Loading.LoadLevel("Game");
	}
}

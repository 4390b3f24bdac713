/*
 * Ends a training session. It shows the result screen, stamps up to three captured frames with the
 * game name, date and rank, and on DoFinish uploads score, calorie, GIF and selected photos before
 * returning to the Main scene. OnEnter hands off at once when the static skipCommit is set, and
 * loads Main in Tutorial mode. countFinalRank derives score and rank from detector segment
 * similarity and is recomputed in OnEnter, in each waterMarkPhoto pass and in DoCommit. The
 * history rows hold the current user's best score per day for this game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Diagnostics;
using HutongGames.PlayMaker;
using System;
using UnityEngine.SceneManagement;
using ActiveCamera;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using System.IO;
public class ResultPhotoButton : MonoBehaviour
{
	public RawImage photo;
	public Toggle select;
	public Texture texture;
	public string encodeStr;
}

public class Result : LogicalFlowAction 
{
	/// <summary>
	/// Static; when true, OnEnter advances the flow at once and shows and submits nothing.
	/// </summary>
	public static bool skipCommit = false;
	
	/// <summary>
	/// Rank thresholds: getRank walks all ten and keeps the last one the score strictly exceeds,
	/// taking the rank and result at the same index.
	/// </summary>
	int[] scores = new int[]{
			0, 6000, 6500, 7000, 7500, 8000, 8500, 9000, 9500, 10000
	};
	MotionSegment.Result[] results = new MotionSegment.Result[] {
			MotionSegment.Result.Improve, MotionSegment.Result.Improve, MotionSegment.Result.Improve, 
			MotionSegment.Result.Normal, MotionSegment.Result.Normal, MotionSegment.Result.Normal, 
			MotionSegment.Result.Good, MotionSegment.Result.Good, MotionSegment.Result.Good,
			MotionSegment.Result.Excellent};
	
	string[] ranks = new string[] {
			"C-", "C", "C+", "B-", "B", "B+", "A-", "A", "A+", "S"};
			
	public GameUI gameUI;
	public GameStart gameStart;
	
	public MotionDetector detector;
	public Text info;
	public RawImage infoTex;
	public Camera infoCam;
	public RawImage infoResult;
	public Texture2D[] resultTex;
	
	UnityEngine.UI.CanvasScaler UICanvasRoot;

	public override void OnEnter()
	{
		base.OnEnter();
		
		if (skipCommit)
		{
			GoNext();
			return;
		}
		
		//如果是试玩模式的话，直接跳回去
		if (GameMode.gameMode == GameMode.GameModeType.Tutorial)
		{
			Loading.LoadLevel("Main");
			return;
		}

		gameUI.mainGameUI.gameObject.SetActive(false);
		gameUI.resultUI.gameObject.SetActive(true);
		bool isPaid = gameStart.IsGamePaid() && !(GameConfig.motionCheck == GameConfig.MotionCheck.None);
		
		if (isPaid)
		{
			StartCoroutine(processPhoto());
		}
		else
		{
			StartCoroutine(processPhoto());	
		}
		
		MotionSegment.Result r = MotionSegment.Result.Normal;
		string rank = "C-";
		int score = 0;
		int calorie = 0;
		int max = 0;
		
		r = countFinalRank(out score, out rank, out max);
		
		// Calorie is the score's share of max, scaled to 65 and floored: 7000 of 10000 gives 45.5,
		// so 45. Without motion check the score is 0 and max is 11000, giving 0.
		calorie = Mathf.FloorToInt((float)score / max * 65f);
		
		// Index -1 fills the current session's row; the duration is the front video's length in
		// whole seconds.
		gameUI.resultUI.SetHistory(-1, true, string.Empty, rank, (int)gameUI.mainGameUI.frontVideo.Info.GetDurationMs() / 1000, r, calorie, score);
		
		//显示最高的成绩
		SetHistoryResult(gameStart.package.code);
		
		// The result canvas matches width while it is shown, and OnExit sets it back to height.
		UICanvasRoot = gameUI.resultUI.transform.parent.GetComponent<UnityEngine.UI.CanvasScaler>();
		UICanvasRoot.matchWidthOrHeight = 0;
	}
	
	public override void OnExit()
	{
		base.OnExit();
		
		if (UICanvasRoot)
			UICanvasRoot.matchWidthOrHeight = 1;
		
		if (gameUI && gameUI.mainGameUI && gameUI.resultUI)
		{
			gameUI.mainGameUI.gameObject.SetActive(false);
			gameUI.resultUI.gameObject.SetActive(false);
		}
	}

	public void DoFinish()
	{
		StartCoroutine(DoCommit());
	}
	
	IEnumerator processWebPhoto()
	{
		yield return null;
	}
	
	IEnumerator processPhoto()
	{
		// Two photos are processed when GIF use is both set and enabled, three otherwise.
		int cout = 0;
		if (GameConfig.usegif && GameConfig.enableUseGif)
		{
			cout = 2;
		}
		else
		{
			cout = 3;
		}
		// Missing slots are filled from the detector's camera texture with score 0, one capture
		// per loop, with groups counting down from the shortfall: with three needed and one held,
		// groups 2 and 1 are captured.
		int missing = cout - ScreenShot.instance.capturePhotos.Count;
		for (int i = missing; i > 0; i--)
		{
			ScreenShot.instance.TakeScreenShot(detector.cameraTexture, 1f, 0, i, MotionSegment.Result.Improve);
			yield return new WaitForSeconds(0.1f);
		}
		// The first cout photos are stamped in turn; waiting on each coroutine means the shared
		// infoCam and info objects serve one photo at a time.
		for (int i = 0; i < cout; i++)
		{
			RenderTexture tex_ = ScreenShot.instance.capturePhotos[i].texture;
			yield return StartCoroutine(waterMarkPhoto(tex_, i));
		}
	}
	
	IEnumerator waterMarkPhoto(RenderTexture tex, int i)
	{
		yield return new WaitForEndOfFrame();
		
		// A new screen-sized texture receives the stamped image and then replaces the capture in
		// its slot.
		RenderTexture ret = new RenderTexture(Screen.width, Screen.height, 16);
		if (!ret.IsCreated())
		{
			ret.Create();
		}
		ret.DiscardContents();
		
		infoTex.color = new Color(255f, 255f, 255f, 255f);
		infoTex.texture = tex;
		
		string rank = string.Empty;
		MotionSegment.Result r = MotionSegment.Result.Improve;
		int score = 0;
		int max = 0;
		
		// The rank is recomputed for each photo from the same detector state, so every photo
		// carries the session's rank.
		r = countFinalRank(out score, out rank, out max);
		
		string name = gameStart.package.name;
		DateTime dt = DateTime.Now;
		
		info.text = string.Format("运动吧认证：{0}  {1:d}年{2:d}月{3:d}日  成绩：{4}",
				name, dt.Year, dt.Month, dt.Day, rank);
		
		infoResult.color = new Color(255f, 255f, 255f, 255f);
		// Random.Range with integers excludes the upper bound, so the overlay is resultTex[2] or
		// resultTex[3].
		int romRange = UnityEngine.Random.Range(2, 4);
		infoResult.texture = resultTex[romRange];
		
		infoCam.targetTexture = ret;
		
		// Two frames pass after the overlay and text are set, and only then does infoCam render
		// into the new texture.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		infoCam.Render();
		
		infoCam.targetTexture = null;
		
		// Photo slot i and photo button i are kept in step; the button shows the stamped image and
		// is preselected when uploading is enabled.
		ScreenShot.instance.capturePhotos[i].texture = ret;
		
		SetPhotoButton(gameUI.resultUI.photoButtons[i], ret, GameConfig.enableUpload);
	}
	
	void SetPhotoButton(ResultPhotoButton btn, Texture tex, bool sel)
	{
		btn.photo.texture = tex;
		
		float displayRatio = (float)Screen.width / Screen.height;
		float w = btn.photo.texture.height * displayRatio;
		
		btn.select.isOn = sel;
		btn.texture = tex;
		
		// The GIF toggle follows the same upload setting, so DoCommit includes the GIF only if
		// uploading is on and the toggle stays checked.
		gameUI.resultUI.gifUpload.isOn = sel;
	}
	
	IEnumerator DoCommit()
	{
		//首先将该用户的游戏记录提交
		
		//已经登录了
		string tokens = BrarezaSetting.currUser.token;
		string gameName = "A2";
		string evtID = string.Empty;
		
		int gameTime = 3;		

		gameName = gameStart.package.code;
		
		// Whole minutes of the front video: 185000 ms gives 3, and the seconds in the remark are
		// 185 % 60 = 5.
		gameTime = (int)gameUI.mainGameUI.frontVideo.Info.GetDurationMs() / 1000 / 60;
		
		// Waits until unused assets are unloaded before the record is built.
		yield return Resources.UnloadUnusedAssets();
		
		//设置时间
		DateTime n = DateTime.Now;
		string prefix = "AM";
		// Same 12-hour formatting as Pause.doSimpleCommit: hour 0 becomes 12 AM, 12 is PM, and 13
		// to 23 drop 12 and take PM.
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
		
		int score = 0;
		int max = 0;
		string rank = string.Empty;
		
		countFinalRank(out score, out rank, out max);
		
		// Uses the same calorie rule as OnEnter, so the submitted value matches the one shown.
		int calorie = Mathf.FloorToInt((float)score / max * 65f);
		
		// gameTime is in minutes; the seconds come from the duration.
		string timestr = string.Format("{0:d}分{1:d}秒", gameTime, (int)gameUI.mainGameUI.frontVideo.Info.GetDurationMs() / 1000 % 60);
		string remark = string.Format("我进行了{3}运动，花了{0}，消耗{2}卡路里，总分{1}", 
			timestr, score.ToString(), calorie.ToString(), gameStart.package.name);
		
		GameResult result = new GameResult
		{
			user = BrarezaSetting.currUser.username,
			playDateTime = now,
			gameName = gameName,
			gameTime = gameTime,
			gameScore = score,
			calorie = calorie,
			key = now, 
			isWatchVideo = false,
			token = tokens, 
			eventID = evtID,
			sign = ResultCommiter.signParam(score.ToString(), gameTime.ToString(), calorie.ToString(), now, now, gameName, tokens)
		};
		
		//gif
		if (GameConfig.usegif && GameConfig.enableUseGif && gameUI.resultUI.gifUpload.isOn)
		{
			// The GIF is read from GifCapture.gif under the persistent data path and added as
			// Base64 before any photo.
			byte[] bytes = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/GifCapture.gif");
			string str = System.Convert.ToBase64String(bytes);
			result.photoString.Add(str);
			
			UnityEngine.Debug.Log("UploadGif");
		}

		//photo
		Texture2D bTex = null;
		// One 320 by 240 target and one RGB24 texture are reused for every selected photo and
		// destroyed after the loop.
		RenderTexture tmp = new RenderTexture(320, 240, 16, RenderTextureFormat.ARGB32);
		foreach (ResultPhotoButton btn in gameUI.resultUI.photoButtons)
		{
			if (btn.select.isOn)
			{
				tmp.DiscardContents();
				// The photo is scaled into tmp, which is made the active target so that ReadPixels
				// copies its 320 by 240 pixels; the target is reset afterwards.
				Graphics.SetRenderTarget(tmp);
				Graphics.Blit(btn.texture, tmp);

				if (bTex == null)
				{
					bTex = new Texture2D(tmp.width, tmp.height, TextureFormat.RGB24, false);
				}
				
				bTex.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
				bTex.Apply();
				Graphics.SetRenderTarget((RenderTexture)null);
				
				byte[] bytes = bTex.EncodeToPNG();
				
				// Each selected photo is encoded and stored on its button even when the upload
				// list is already full.
				btn.encodeStr = System.Convert.ToBase64String(bytes);

				// photoString is capped at three entries, so with the GIF included at most two
				// photos are sent.
				if (result.photoString.Count < 3)
				{
					result.photoString.Add(btn.encodeStr);
				}
			}
		}
		Destroy(bTex);
		Destroy(tmp);
		Debug.Log("r.photoString" + result.photoString.Count);
		
		yield return new WaitForEndOfFrame();	
		// The record is handed to ResultCommiter one frame after the photos are encoded, and the
		// Main scene is loaded next.
		ResultCommiter.instance.AddResult(result);
		
		Loading.LoadLevel("Main");
	}
	
	/// <summary>
	/// Fills the three history rows with this game's best score per day, keys in descending order.
	/// </summary>
	void SetHistoryResult(string name)
	{
		//找到这一天的日期 2014-09-24
		string gameName = name;
		
		DateTime dt = DateTime.Now;
		string today = string.Format("{0:D4}-{1:D2}-{2:D2}", dt.Year, dt.Month, dt.Day);
		
		//做记录的位置，先做最近3天进行记录
		Dictionary<string, int> highScoreInDay = new Dictionary<string, int>();
		
		FindHighScoreInDay(BrarezaSetting.currUser.gameRecords, highScoreInDay, today, gameName);
		
		//先知道到底有多少的历史数据
		List<string> sortKey = new List<string>(highScoreInDay.Keys);
		// Keys are sorted as strings and then reversed, so they run from greatest to least.
		sortKey.Sort();
		sortKey.Reverse();
			
		SetRecordInDay(highScoreInDay, sortKey);
	}

	/// <summary>
	/// Reduces the records to one best score per date key for the matching game code. Each record
	/// must hold a game table with a code, a created_at whose first ten characters form the date
	/// key, and a score that parses as an int.
	/// </summary>
	static void FindHighScoreInDay(ArrayList records, Dictionary<string, int> highScoreInDay, string today, string gameName)
	{
		foreach (Hashtable one in records)
		{
			//首先先看看是不是这个游戏
			Hashtable gameInfo = one["game"] as Hashtable;
			string code = gameInfo["code"] as string;
			
			if (code != gameName) continue;
			
			
			string date = one["created_at"].ToString().Substring(0, 10);
				
			int score = int.Parse(one["score"].ToString());
			
			if (highScoreInDay.ContainsKey(date))
			{
				if (score > highScoreInDay[date])
				{
					highScoreInDay[date] = score;
				}
			}
			else
			{
				highScoreInDay[date] = score;
			}
		}
	}
	
	/// <summary>
	/// Formats a date as zero-padded year, month and day separated by dots.
	/// </summary>
	private string convertDate(DateTime date)
	{
		return string.Format("{0:D4}.{1:D2}.{2:D2}",date.Year, date.Month, date.Day);
	}
	
	private string convertDate(string d)
	{
		DateTime date = DateTime.Parse(d);
		return convertDate(date);
	}

	void clearHistory()
	{
		//清空
		for (int i=0; i<3; i++)
		{
			gameUI.resultUI.SetHistory(i, false, string.Empty, string.Empty, 0, MotionSegment.Result.Improve, 0, 0);
		}
	}
	
	private bool isSameDay(DateTime d1, DateTime d2)
	{
		return d1.Year == d2.Year && d1.Month == d2.Month && d1.Day == d2.Day;
	}
	
	private void SetRecordInDay(Dictionary<string, int> highScoreInDay, List<string> sortKey)
	{
		//清空上面的历史成绩
		clearHistory();
		
		DateTime n = DateTime.Now;
		int time = 0;
		
		MotionSegment.Result r = MotionSegment.Result.Improve;
		string rank = string.Empty;
		foreach (string skey in sortKey)
		{
			//设置这一天的成绩
			int score = highScoreInDay[skey];
			DateTime t = DateTime.Parse(skey);
			
			rank = getRank(score, out r);
		
			// The first key goes to row 2, the next to row 1 and the third to row 0, and then the
			// loop stops; with fewer keys, the remaining rows stay as clearHistory left them.
			gameUI.resultUI.SetHistory(2-time, true, convertDate(t), rank, 0, MotionSegment.Result.Improve, 0, 0);
			if (++time == 3)
			{
				break;
			}
		}
	}
	
	string getRank(int score, out MotionSegment.Result r)
	{
		string rank = "C-";
		r = MotionSegment.Result.Improve;
		for (int i=0; i<scores.Length; i++)
		{
			// A score equal to a threshold does not reach it: 7000 stops at C+, 0 stays C-, and S
			// needs more than 10000, which only a max of 11000 allows.
			if (score > scores[i])
			{
				rank = ranks[i];
				r = results[i];
			}
		}
		return rank;
	}
	
	MotionSegment.Result countFinalRank(out int score, out string rank, out int max)
	{
		score = 0;
		rank = "C-";
		max = 11000;
		
		// Without motion check or payment, the score stays 0, the rank C- and max 11000, and
		// NoMotionCheck is returned.
		if (GameConfig.motionCheck == GameConfig.MotionCheck.None || !gameStart.IsGamePaid())
		{
			return MotionSegment.Result.NoMotionCheck;
		}
		
		float f = 0;
		
		// Each segment contributes totalSimilar divided by totalCnt, or 0 when it has no count,
		// and the sum is averaged over all segments, empty ones included. For example, factors 0.8
		// and 0.6 average to 0.7.
		for (int i=0; i < detector.segments.Length; i++)
		{
			float singleSegmentFactor = 0;

			if (detector.segments[i].totalCnt != 0)
			{
				singleSegmentFactor = detector.segments[i].totalSimilar / detector.segments[i].totalCnt;
			}

			f += singleSegmentFactor;
		}
		f /= detector.segments.Length;
		
		int[] fullMark = new int[]{0, 9000, 10000, 11000};
		
		// The full mark is chosen by the integer value of the motion check setting, offset by 2.
		max = fullMark[(int)GameConfig.motionCheck + 2];
		
		// Score is the average times max, floored and clamped to 0..max: 0.7 of 10000 is 7000,
		// which getRank ranks C+.
		score = Mathf.FloorToInt(f * max);
		score = Mathf.Clamp(score, 0, max);
		
		MotionSegment.Result r = MotionSegment.Result.Normal;
		
		rank = getRank(score, out r);
		
		return r;
	}
}

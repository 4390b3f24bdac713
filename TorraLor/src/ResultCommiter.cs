using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Uploads session results: AddResult queues one; the loop that BeginCommit starts on this object POSTs
// the oldest to {API}/learners/records as the JSON of GameResult.ToHashtable, drops it when the server
// answers {"status":true}, and tries again 5 s later when it does not.
public class ResultCommiter : MonoBehaviour
{
	static ResultCommiter _instance;

	public List<GameResult> queue = new List<GameResult>();
	bool running;

	public static ResultCommiter instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("ResultCommiter");
				Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<ResultCommiter>();
			}
			return _instance;
		}
	}

	// MD5 (lower-case hex) of the values joined in this order.
	public static string signParam(string score, string gameTime, string calorie, string playDateTime, string key, string gameName, string token)
	{
		return MyUtility.Md5(score + gameTime + calorie + playDateTime + key + gameName + token);
	}

	public void BeginCommit()
	{
		if (!running)
		{
			running = true;
			StartCoroutine(DoCommit());
		}
	}

	public void AddResult(GameResult r)
	{
		queue.Add(r);
	}

	IEnumerator DoCommit()
	{
		while (true)
		{
			if (queue.Count == 0)
			{
				yield return null;
				continue;
			}
			GameResult r = queue[0];
			bool sent = false;
			NWWW.NAsyncCallback onDone = delegate (bool success, object data, object extra)
			{
				Hashtable reply = data as Hashtable;
				sent = success && reply != null && reply["status"] is bool && (bool)reply["status"];
			};
			string url = string.Format("{0}/learners/records?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, r.token, BrarezaSetting.sParam);
			yield return StartCoroutine(NWWW.doWebAsyncAccess(url, onDone, JSON.JsonEncode(r.ToHashtable()), this));
			if (sent)
				queue.Remove(r);
			else
				yield return new WaitForSeconds(5);
		}
	}
}

using System;
using System.Collections;
using UnityEngine;

// Usage analytics: each action is POSTed to {API}/learners/actions as JSON {"user","code","action",
// "extra","time"}. Actions: 0 click/open/tab, 1 enter a tutorial, 2 normal mode or leave a tutorial,
// 3 installed. Sent once; a failed post is dropped.
public class ActionAnalyses : MonoBehaviour
{
	static ActionAnalyses _instance;

	public static ActionAnalyses instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("ActionAnalyses");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<ActionAnalyses>();
			}
			return _instance;
		}
	}

	public void UploadData(string gameCode, int action, string extra = "")
	{
		Hashtable h = new Hashtable();
		h["user"] = BrarezaSetting.currUser.username;
		h["code"] = gameCode;
		h["action"] = action;
		h["extra"] = extra;
		h["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		string url = string.Format("{0}/learners/actions?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);
		StartCoroutine(NWWW.doWebAsyncAccess(url, null, JSON.JsonEncode(h), this));
	}
}

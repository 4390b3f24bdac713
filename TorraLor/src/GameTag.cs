using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A catalogue tab. The lobby's tab list is the fixed "我的" (the learner's own page) followed by the
// tags of /learners/games/tags, in the server's order.
public class GameTag
{
	// Turns the tags reply text into a list of Hashtable {"name"}.
	public delegate ArrayList DataConverter(string responseText);

	const string MyTag = "我的";

	public string name;

	static List<GameTag> tags = new List<GameTag>();

	GameTag(string name)
	{
		this.name = name;
	}

	// Fetches url and hands the reply text to conv; the tags it returns replace the old ones. A failed
	// request keeps the old tags.
	public static IEnumerator GetTagsList(string url, MonoBehaviour runner, DataConverter conv)
	{
		NWWW.NAsyncCallback onTags = delegate (bool success, object data, object extra)
		{
			if (!success)
				return;
			ArrayList list = conv(((NWWW)extra).text);
			tags.Clear();
			foreach (Hashtable t in list)
				tags.Add(new GameTag(t["name"] as string));
		};
		yield return runner.StartCoroutine(NWWW.doWebAsyncAccess(url, onTags, null, runner));
	}

	public static List<GameTag> GetTags()
	{
		List<GameTag> list = new List<GameTag>();
		list.Add(new GameTag(MyTag));
		list.AddRange(tags);
		return list;
	}
}

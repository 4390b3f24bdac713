using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The learner's info dialog of the lobby: nickname and statistics ("name: value" lines, sorted by
// name); shown while its object is active.
public class UserDialog : MonoBehaviour
{
	public UILabel nickname;
	public UILabel statistics;

	public void SetInfo(UserData data)
	{
		nickname.text = data.nickname;
		List<string> lines = new List<string>();
		foreach (DictionaryEntry e in data.statistics.values)
			lines.Add(e.Key + ": " + e.Value);
		lines.Sort(string.CompareOrdinal);
		statistics.text = string.Join("\n", lines);
	}

	public bool IsShow()
	{
		return gameObject.activeSelf;
	}
}

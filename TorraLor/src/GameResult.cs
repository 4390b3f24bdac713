using System.Collections;
using System.Collections.Generic;

// One session's result as the server takes it (POST {API}/learners/records, see ResultCommiter).
public class GameResult
{
	public string user;
	public string playDateTime;   // "yyyy/MM/dd hh:mm:ss AM|PM"
	public string gameName;       // the course code
	public int gameTime;          // minutes
	public int gameScore;
	public int calorie;
	public string key;
	public bool isWatchVideo;
	public string token;
	public string eventID;
	public string sign;           // ResultCommiter.signParam over the values above
	// base64 GIF/PNG pictures, at most three
	public List<string> photoString = new List<string>();

	public Hashtable ToHashtable()
	{
		Hashtable h = new Hashtable();
		h["user"] = user;
		h["playDateTime"] = playDateTime;
		h["gameName"] = gameName;
		h["gameTime"] = gameTime;
		h["gameScore"] = gameScore;
		h["calorie"] = calorie;
		h["key"] = key;
		h["isWatchVideo"] = isWatchVideo;
		h["token"] = token;
		h["eventID"] = eventID;
		h["sign"] = sign;
		h["photoString"] = new ArrayList(photoString);
		return h;
	}
}

using System.Collections;
using System.Collections.Generic;

// The signed-in learner: credentials from the sign-in, and what the lobby loads from the server.
public class User
{
	public string token;
	public string username;
	// true until the lobby's first full refresh (profile, catalogue, system post)
	public bool newuser { get; set; }
	public UserData data { get; set; }
	// codes of the courses the learner owns
	public List<string> userGames = new List<string>();
	// latest results from /learners/records
	public ArrayList gameRecords { get; set; }

	public User(string token, string username)
	{
		this.token = token;
		this.username = username;
		newuser = true;
		data = new UserData();
		gameRecords = new ArrayList();
	}
}

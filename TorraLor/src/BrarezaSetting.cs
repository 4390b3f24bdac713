using System;
using UnityEngine;

// The game's settings and the signed-in user. Sign-in is not part of this code:
// the server comes from the setting API_HOST and the user from USER_TOKEN and USER_NAME.
public class BrarezaSetting
{
	public static bool _debugMotion = false;
	// true turns off the "needs update" state of installed courses
	public static bool _skipUpdate = false;
	// Paid-flag override of a debug build: off, and nothing turns it on.
	public static readonly bool _debugPaid = false;
	public static readonly bool _debugPaidValue = false;

	// The client's version, compared with a course's Version.txt.
	public static float CurrentVesion = 1.0f;
	// The auth_string query value of every API call; the server stand-in does not check it.
	public static string sParam = string.Empty;

	public static BrarezaSetting instance = new BrarezaSetting();
	public User _currUser;

	// API base URL without a trailing '/'.
	public static string currApiHost
	{
		get
		{
			string host = Environment.GetEnvironmentVariable("API_HOST");
			if (string.IsNullOrEmpty(host))
				host = "http://127.0.0.1:8080";
			return host.TrimEnd('/');
		}
	}

	// Root of GameInstall/ (the same folder other files reach through Application.persistentDataPath).
	public static string gameDataPath
	{
		get { return Application.persistentDataPath; }
	}

	// The screen's width over its height, for MainGameUI.ActiveTutorial(float).
	public static float Aspect
	{
		get { return (float)Screen.width / Screen.height; }
	}

	// Made from the settings on first use (and again after _currUser is set to null).
	public static User currUser
	{
		get
		{
			if (instance._currUser == null)
				instance._currUser = new User(Environment.GetEnvironmentVariable("USER_TOKEN") ?? string.Empty, Environment.GetEnvironmentVariable("USER_NAME") ?? string.Empty);
			return instance._currUser;
		}
	}
}

using System.Collections.Generic;

// Courses waiting to be played after the current one. Nothing in this code adds to it (no caller
// queues a course); leaving a game (GameStart back to the lobby, FitnessResult.Commit) empties it.
public static class GameQueue
{
	static readonly List<string> codes = new List<string>();

	public static void Clear()
	{
		codes.Clear();
	}
}

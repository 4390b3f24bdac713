// The course the old lobby tile (GameItem) starts: its code, name and install folder.
public class GameInformation
{
	public static GameInformation currGame;

	public string code;
	public string name;
	public string path;

	// The catalogue course with this code, or null.
	public static GameInformation GetGameInfo(string code)
	{
		foreach (System.Collections.Generic.List<DownloadableGame> list in GameManager.gamelist.Values)
		{
			foreach (DownloadableGame g in list)
			{
				if (g.code == code)
					return new GameInformation { code = g.code, name = g.name, path = GameManager.GetGameRootPath(g.md5) };
			}
		}
		return null;
	}

	public override string ToString()
	{
		return code + " " + name + " " + path;
	}
}

using System.Collections;

// An installed course package, kept in GameInstall/GameInstall.data as its ToHashtable.
public class InstalledGame
{
	public string md5 = string.Empty;
	public string name = string.Empty;
	public int version;
	// layout ids of the catalogue entries that use this package
	public ArrayList gameID { get; set; }

	// The install folder.
	public string path
	{
		get { return BrarezaSetting.gameDataPath + "/GameInstall/" + md5; }
	}

	public InstalledGame()
	{
		gameID = new ArrayList();
	}

	public InstalledGame(Hashtable h)
	{
		MyUtility.HashTableWrapper t = new MyUtility.HashTableWrapper(h);
		md5 = t.GetValue("md5", string.Empty);
		name = t.GetValue("name", string.Empty);
		version = t.GetValue<int>("version", 0);
		gameID = (ArrayList)h["gameID"];
	}

	public Hashtable ToHashtable()
	{
		Hashtable h = new Hashtable();
		h["md5"] = md5;
		h["name"] = name;
		h["version"] = version;
		h["gameID"] = gameID;
		return h;
	}
}

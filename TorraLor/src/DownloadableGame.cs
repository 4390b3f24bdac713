using System.Collections;

// A course of the catalogue, built from the Hashtable Lobby.tagDataConverter makes (absent strings are "").
public class DownloadableGame
{
	public string code;
	public string id;
	public string name;
	public string layoutID;
	public string param;
	public string md5;
	public string url;
	public string main_vod;
	public string side_vod;
	public string tutorial_vod;
	public string tutorialMd5 = string.Empty;
	public string imageUrl;
	public string guideimageurl;
	public int version;
	public int imageVersion;
	// 3 Exercise, 4 video course, 6 movie only, other: a fitness game scene named by id
	public int type;
	public bool paid;
	public bool free;
	// star rating, from "popular"
	public float star;
	// no catalogue key: only the old GameItem tile reads it
	public float price;
	public int sourceSize;
	public int mainVideoSize;
	public int sideVideoSize;
	public int tutorialVideoSize;

	public DownloadableGame(Hashtable h)
	{
		MyUtility.HashTableWrapper t = new MyUtility.HashTableWrapper(h);
		code = t.GetValue("code", string.Empty);
		id = t.GetValue("id", string.Empty);
		name = t.GetValue("name", string.Empty);
		layoutID = t.GetValue("layout_id", string.Empty);
		param = t.GetValue("param", string.Empty);
		md5 = t.GetValue("md5", string.Empty);
		url = t.GetValue("url", string.Empty);
		main_vod = t.GetValue("main_vod", string.Empty);
		side_vod = t.GetValue("side_vod", string.Empty);
		tutorial_vod = t.GetValue("tutorial_vod", string.Empty);
		imageUrl = t.GetValue("imageUrl", string.Empty);
		guideimageurl = t.GetValue("guideimageUrl", string.Empty);
		version = t.GetValue<int>("version", 0);
		imageVersion = t.GetValue<int>("imageVersion", 0);
		type = t.GetValue<int>("type", 0);
		paid = t.GetValue<bool>("paid", false);
		free = t.GetValue<bool>("free", false);
		star = t.GetValue<float>("popular", 0);
		sourceSize = t.GetValue<int>("size", 0);
		mainVideoSize = t.GetValue<int>("main_vod_size", 0);
		sideVideoSize = t.GetValue<int>("side_vod_size", 0);
		tutorialVideoSize = t.GetValue<int>("tutorial_vod_size", 0);
	}
}

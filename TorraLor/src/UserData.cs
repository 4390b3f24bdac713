using System.Collections;
using UnityEngine;

// The learner's profile from /learners/info: {"status":true,"detail":{"nickname","head_image_url",
// "banner_url","vip"}}; the images are loaded by the lobby.
public class UserData
{
	public string nickname = string.Empty;
	public string headImageURL = string.Empty;
	public string bannerurl = string.Empty;
	public int vip;
	public Texture2D headImage { get; set; }
	public Texture2D bannerImage { get; set; }
	public UserStatistics statistics = new UserStatistics();

	public static UserData Convert(Hashtable response)
	{
		UserData d = new UserData();
		Hashtable detail = response["detail"] as Hashtable;
		if (detail != null)
		{
			MyUtility.HashTableWrapper t = new MyUtility.HashTableWrapper(detail);
			d.nickname = t.GetValue("nickname", string.Empty);
			d.headImageURL = t.GetValue("head_image_url", string.Empty);
			d.bannerurl = t.GetValue("banner_url", string.Empty);
			d.vip = t.GetValue<int>("vip", 0);
		}
		return d;
	}
}

// The learner's totals from /learners/statistics (detail.statistics), name -> value as the server sends them.
public class UserStatistics
{
	public Hashtable values = new Hashtable();

	public void SetData(Hashtable statistics)
	{
		values = statistics ?? new Hashtable();
	}
}

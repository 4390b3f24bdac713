using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

// A video course loaded from its install folder's package.json (keys in README.md); file names in it
// are relative to that folder, and a missing one reads as "".
public class GamePackage
{
	public class Videos
	{
		public string front = string.Empty;
		public string side = string.Empty;
	}

	public class Training : Videos
	{
		// the recorded motion (NativeCamera ImageArray bytes) and its scored segments
		public byte[] recordBytes;
		public MotionSegment[] recordFrame;
	}

	public string name = string.Empty;
	public string code = string.Empty;
	public Texture2D nameTexture;
	public Videos tutorial = new Videos();
	public Training training = new Training();
	// groups of photo times (seconds, boxed float); a session takes one time from each of up to three groups
	public ArrayList photoTimeGroup = new ArrayList();

	public IEnumerator Load(string root, Hashtable packageJson, MonoBehaviour runner)
	{
		MyUtility.HashTableWrapper p = new MyUtility.HashTableWrapper(packageJson);
		name = p.GetValue("name", string.Empty);
		code = p.GetValue("code", string.Empty);
		string nameImage = FilePath(root, p.GetValue("nameTexture", string.Empty));
		if (nameImage.Length > 0)
		{
			nameTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			nameTexture.LoadImage(File.ReadAllBytes(nameImage));
		}
		ReadVideos(root, packageJson["tutorial"] as Hashtable, tutorial);
		Hashtable t = packageJson["training"] as Hashtable;
		ReadVideos(root, t, training);
		if (t != null)
		{
			MyUtility.HashTableWrapper tw = new MyUtility.HashTableWrapper(t);
			string record = FilePath(root, tw.GetValue("record", string.Empty));
			if (record.Length > 0)
				training.recordBytes = File.ReadAllBytes(record);
			string segments = FilePath(root, tw.GetValue("segments", string.Empty));
			if (segments.Length > 0)
				training.recordFrame = MotionSegment.LoadFromJSON(File.ReadAllText(segments));
		}
		photoTimeGroup = new ArrayList();
		ArrayList groups = packageJson["photoTimeGroup"] as ArrayList;
		if (groups != null)
		{
			foreach (ArrayList g in groups)
			{
				ArrayList times = new ArrayList();
				foreach (object s in g)
					times.Add(System.Convert.ToSingle(s, CultureInfo.InvariantCulture));
				photoTimeGroup.Add(times);
			}
		}
		yield break;
	}

	public void Release()
	{
		if (nameTexture != null)
			Object.Destroy(nameTexture);
		nameTexture = null;
		training.recordBytes = null;
		training.recordFrame = null;
		photoTimeGroup = new ArrayList();
	}

	static void ReadVideos(string root, Hashtable h, Videos v)
	{
		if (h == null)
			return;
		MyUtility.HashTableWrapper t = new MyUtility.HashTableWrapper(h);
		v.front = FilePath(root, t.GetValue("front", string.Empty));
		v.side = FilePath(root, t.GetValue("side", string.Empty));
	}

	static string FilePath(string root, string file)
	{
		return file.Length > 0 ? root + "/" + file : string.Empty;
	}
}

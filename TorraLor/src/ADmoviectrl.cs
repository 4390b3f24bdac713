using System.Collections;
using System.IO;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

// The full-screen movie of type-6 catalogue entries: one object made on first use and kept across
// scenes. Playmovie fetches the movie into persistentDataPath/ADCache (once per url) and plays it with
// its MediaPlayer; a movie that cannot be fetched or opened goes to the browser instead. It closes at
// the movie's end or on Escape, and is the current UICamera dialog while it plays.
public class ADmoviectrl : MonoBehaviour
{
	static ADmoviectrl _instance;

	MediaPlayer player;
	string movieUrl;   // the url playing, null when closed

	public static ADmoviectrl instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("ADmoviectrl");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<ADmoviectrl>();
				_instance.player = go.AddComponent<MediaPlayer>();
				_instance.player.Events.AddListener(_instance.OnVideoEvent);
			}
			return _instance;
		}
	}

	// Stops any movie (entering the lobby).
	public void init()
	{
		Close();
	}

	public void Playmovie(string url)
	{
		Close();
		movieUrl = url;
		UICamera.PushSelection(gameObject);
		StartCoroutine(DoPlay(url));
	}

	IEnumerator DoPlay(string url)
	{
		string file = Application.persistentDataPath + "/ADCache/" + MyUtility.Md5(url) + ".mp4";
		if (!File.Exists(file))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			yield return StartCoroutine(NWWW.Download(url, file, null, this, null));
		}
		if (!player.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, file, true))
		{
			Close();
			Application.OpenURL(url);
		}
	}

	void Update()
	{
		if (movieUrl != null && Input.GetKeyDown(KeyCode.Escape))
			Close();
	}

	void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode code)
	{
		if (et == MediaPlayerEvent.EventType.FinishedPlaying)
			Close();
	}

	void Close()
	{
		StopAllCoroutines();
		player.Stop();
		player.CloseVideo();
		if (movieUrl != null)
			UICamera.PopSelection();
		movieUrl = null;
	}
}

using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

// The game's web access: a request runs on HttpWebRequest's worker callbacks (its state in a
// RequestState) while the coroutine yields null each frame; the callback then runs on the main thread,
// inside the coroutine, with the NWWW as `extra`. Replies are JSON (decoded into `data`) or images
// (decoded into `texture`); downloads go to a file with progress; images can be cached on disk.
public class NWWW
{
	public delegate void NAsyncCallback(bool success, object data, object extra);

	public string text;          // a JSON reply's text
	public Texture2D texture;    // an image reply
	public long dataSize;        // bytes announced by the reply (0 when unknown)
	public long downloadedSize;  // bytes received so far

	string url;
	string error;                // null when the request succeeded
	string contentType = string.Empty;
	Stream sink;
	RequestState state;
	volatile bool done;
	long reported = -1;

	NWWW(string url)
	{
		this.url = url;
	}

	public static void Init()
	{
		Directory.CreateDirectory(CacheFolder());
	}

	// GET url (or POST `form`, a JSON text, when it is not null). A JSON reply is decoded into data, an
	// image reply into texture; success is false when the request failed or the reply could not be read.
	public static IEnumerator doWebAsyncAccess(string url, NAsyncCallback cb, object form, MonoBehaviour runner)
	{
		NWWW w = new NWWW(url);
		MemoryStream ms = new MemoryStream();
		w.Begin(ms, form as string);
		while (!w.Poll(null))
			yield return null;
		object data = null;
		bool ok = w.error == null;
		if (ok)
		{
			if (w.contentType.StartsWith("image/"))
			{
				ok = w.LoadTexture(ms.ToArray());
			}
			else
			{
				w.text = Encoding.UTF8.GetString(ms.ToArray());
				data = JSON.JsonDecode(w.text);
				ok = data != null;
				if (!ok) w.error = "reply is not JSON";
			}
		}
		if (cb != null) cb(ok, data, w);
	}

	// Saves url to destFile; onProgress gets the handle whenever more bytes came in. A failed download
	// leaves no file behind.
	public static IEnumerator Download(string url, string destFile, NAsyncCallback onDone, MonoBehaviour runner, WWWDisposer.OnDownload onProgress)
	{
		NWWW w = new NWWW(url);
		string part = destFile + ".part";
		w.Begin(new FileStream(part, FileMode.Create, FileAccess.Write), null);
		while (!w.Poll(onProgress))
			yield return null;
		if (w.error == null)
		{
			File.Move(part, destFile, true);
		}
		else
		{
			File.Delete(part);
			Debug.Log("download failed: " + url + " " + w.error);
		}
		if (onDone != null) onDone(w.error == null, null, w);
	}

	// An image through the disk cache: a file per url and version under persistentDataPath/WebCache;
	// a new version replaces the old one. crc 0 (all the callers pass) means no check.
	public static IEnumerator LoadFromCacheOrDownload(string url, int version, uint crc, NAsyncCallback cb, object owner)
	{
		NWWW w = new NWWW(url);
		if (string.IsNullOrEmpty(url))
		{
			w.error = "no url";
		}
		else
		{
			string key = MyUtility.Md5(url);
			string file = CacheFolder() + "/" + key + "_" + version;
			if (!File.Exists(file))
			{
				// each load has its own part file: tiles showing the same image load it at once
				string part = file + "." + Guid.NewGuid().ToString("N") + ".part";
				Directory.CreateDirectory(CacheFolder());
				w.Begin(new FileStream(part, FileMode.Create, FileAccess.Write), null);
				while (!w.Poll(null))
					yield return null;
				if (w.error == null)
				{
					foreach (string old in Directory.GetFiles(CacheFolder(), key + "_*"))
						if (!old.EndsWith(".part"))
							File.Delete(old);
					File.Move(part, file, true);
				}
				else
				{
					File.Delete(part);
				}
			}
			if (w.error == null)
				w.LoadTexture(File.ReadAllBytes(file));
		}
		if (cb != null) cb(w.error == null, null, w);
	}

	static string CacheFolder()
	{
		return Application.persistentDataPath + "/WebCache";
	}

	bool LoadTexture(byte[] image)
	{
		Texture2D t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
		if (!t.LoadImage(image))
		{
			error = "reply is not an image";
			return false;
		}
		texture = t;
		return true;
	}

	// Reports progress when it moved; true once the request has ended.
	bool Poll(WWWDisposer.OnDownload onProgress)
	{
		bool end = done;
		long n = Interlocked.Read(ref downloadedSize);
		if (onProgress != null && n != reported && (!end || error == null))
		{
			reported = n;
			onProgress(this);
		}
		return end;
	}

	// The request's steps run on worker threads: send the body (POST), get the response, read it in
	// RequestState-sized pieces into sink, which End closes (also when the coroutine was stopped).
	void Begin(Stream sink, string body)
	{
		this.sink = sink;
		state = new RequestState();
		try
		{
			state.m_request = WebRequest.Create(url);
			if (body != null)
			{
				state.m_request.Method = "POST";
				state.m_request.ContentType = "application/json; charset=utf-8";
				state.m_requestData.Append(body);
				state.m_request.BeginGetRequestStream(OnRequestStream, state);
			}
			else
			{
				state.m_request.BeginGetResponse(OnResponse, state);
			}
		}
		catch (Exception e)
		{
			End(e);
		}
	}

	void OnRequestStream(IAsyncResult ar)
	{
		try
		{
			byte[] b = Encoding.UTF8.GetBytes(state.m_requestData.ToString());
			using (Stream s = state.m_request.EndGetRequestStream(ar))
				s.Write(b, 0, b.Length);
			state.m_request.BeginGetResponse(OnResponse, state);
		}
		catch (Exception e)
		{
			End(e);
		}
	}

	void OnResponse(IAsyncResult ar)
	{
		try
		{
			state.m_response = state.m_request.EndGetResponse(ar);
			contentType = state.m_response.ContentType ?? string.Empty;
			Interlocked.Exchange(ref dataSize, Math.Max(0, state.m_response.ContentLength));
			state.m_streamResponse = state.m_response.GetResponseStream();
			state.m_streamResponse.BeginRead(state.m_bufferRead, 0, RequestState.m_buffetSize, OnRead, state);
		}
		catch (Exception e)
		{
			End(e);
		}
	}

	void OnRead(IAsyncResult ar)
	{
		try
		{
			int n = state.m_streamResponse.EndRead(ar);
			if (n > 0)
			{
				sink.Write(state.m_bufferRead, 0, n);
				Interlocked.Add(ref downloadedSize, n);
				state.m_streamResponse.BeginRead(state.m_bufferRead, 0, RequestState.m_buffetSize, OnRead, state);
				return;
			}
			End(null);
		}
		catch (Exception e)
		{
			End(e);
		}
	}

	void End(Exception e)
	{
		if (e != null)
		{
			WebException we = e as WebException;
			if (we != null && we.Response != null)
				we.Response.Close();
			error = e.Message;
		}
		if (state.m_response != null)
			state.m_response.Close();
		sink.Close();
		done = true;
	}
}

using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The lobby tests' setting: a fresh engine and data folder, the signed-in user from its settings, and
// the game-server stand-in on a free loopback port as API_HOST.
public abstract class LobbyServerTest : IDisposable {
	public class Runner : MonoBehaviour { }

	protected readonly string root = Path.Combine(Path.GetTempPath(), "lobby-" + Guid.NewGuid().ToString("N"));
	protected readonly string data;
	protected readonly GameServer server;
	protected readonly Runner runner;
	protected readonly string host;

	protected LobbyServerTest() {
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(root, "persistent"));
		Environment.SetEnvironmentVariable("USER_TOKEN", "tok1");
		Environment.SetEnvironmentVariable("USER_NAME", "learner1");
		BrarezaSetting.instance._currUser = null;
		data = Path.Combine(root, "server");
		Directory.CreateDirectory(data);
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		server = new GameServer(data, port);
		server.Start();
		host = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable("API_HOST", host + "/");
		runner = new GameObject("runner").AddComponent<Runner>();
	}

	public void Dispose() {
		server.Stop();
		try {
			Directory.Delete(root, true);
		} catch (IOException) {
			// a request still in flight wrote into it; the temp folder stays
		}
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	protected void Put(string path, string text) {
		Put(path, Encoding.UTF8.GetBytes(text));
	}

	protected void Put(string path, byte[] bytes) {
		string f = Path.Combine(data, path);
		Directory.CreateDirectory(Path.GetDirectoryName(f));
		File.WriteAllBytes(f, bytes);
	}

	protected static byte[] Png(int w, int h) {
		return new Texture2D(w, h, TextureFormat.RGBA32, false).EncodeToPNG();
	}

	// An MP4 header only: moov > mvhd (version 0), timescale 1000, duration 1500 ms.
	protected static byte[] Mp4() {
		byte[] mp4 = new byte[36];
		mp4[3] = 36;
		Encoding.ASCII.GetBytes("moov").CopyTo(mp4, 4);
		mp4[11] = 28;
		Encoding.ASCII.GetBytes("mvhd").CopyTo(mp4, 12);
		mp4[30] = 0x03; mp4[31] = 0xE8;
		mp4[34] = 0x05; mp4[35] = 0xDC;
		return mp4;
	}

	// Frames go on while the requests run on workers, until done. Engine time never runs ahead of real time,
	// so the lobby's 10 s and 15 s watchdogs cannot fire on a slow machine before the 9 s limit.
	protected static void StepUntil(Func<bool> done) {
		Stopwatch sw = Stopwatch.StartNew();
		double last = 0;
		while (!done() && sw.Elapsed.TotalSeconds < 9) {
			Thread.Sleep(2);
			double now = sw.Elapsed.TotalSeconds;
			EngineHost.Step((float)Math.Min(now - last, 1.0 / 30));
			last = now;
		}
		Assert.True(done(), string.Join("\n", EngineHost.Errors));
	}

	// The POSTs the server stored (first line: path and query; then the JSON body), once count are complete.
	protected string[] Posted(int count) {
		string dir = Path.Combine(data, "posted");
		Func<string, string> text = f => { try { return File.ReadAllText(f); } catch (IOException) { return ""; } };   // still being written
		Func<string[]> read = () => Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).Select(text).ToArray() : new string[0];
		StepUntil(() => read().Count(p => JSON.JsonDecode(p.Split('\n', 2).Last()) != null) >= count);
		return read();
	}
}

// The rules under issue 5's jobs: NWWW, results and analytics, packages, dialogs, movie.
public class LobbyNetTests : LobbyServerTest {

	// Replies come back on the main thread, inside the coroutine; a missing file or a reply that is not JSON fails.
	[Fact]
	public void GetAnswersOnTheMainThreadAndFailsOnMissingOrNonJson() {
		Put("learners/info.json", "{\"status\":true}");
		Put("learners/page.html", "<html>");
		int main = Environment.CurrentManagedThreadId, thread = 0;
		Hashtable info = null;
		bool? missing = null, html = null;
		runner.StartCoroutine(NWWW.doWebAsyncAccess(host + "/learners/info?tokens=tok1", (ok, d, e) => { info = d as Hashtable; thread = Environment.CurrentManagedThreadId; }, null, runner));
		runner.StartCoroutine(NWWW.doWebAsyncAccess(host + "/learners/none", (ok, d, e) => missing = ok, null, runner));
		runner.StartCoroutine(NWWW.doWebAsyncAccess(host + "/learners/page.html", (ok, d, e) => html = ok, null, runner));
		StepUntil(() => info != null && missing != null && html != null);
		Assert.Equal((main, true, false, false), (thread, (bool)info["status"], missing.Value, html.Value));
	}

	[Fact]
	public void DownloadReportsProgressAndImagesComeFromTheCache() {
		byte[] zip = new byte[100000];
		new System.Random(1).NextBytes(zip);
		Put("files/c1.zip", zip);
		Put("img/tile.png", Png(4, 4));
		string dest = Application.persistentDataPath + "/c1.zip";
		long lastDone = 0, lastSize = 0;
		int ticks = 0;
		bool? ok = null, failed = null;
		runner.StartCoroutine(NWWW.Download(host + "/files/c1.zip", dest, (s, d, e) => ok = s, runner, w => { ticks++; lastDone = w.downloadedSize; lastSize = w.dataSize; }));
		runner.StartCoroutine(NWWW.Download(host + "/files/none.zip", dest + "2", (s, d, e) => failed = s, runner, null));
		StepUntil(() => ok != null && failed != null);
		Assert.True(ok);
		Assert.Equal(zip, File.ReadAllBytes(dest));
		Assert.True(ticks > 0);
		Assert.Equal(zip.Length, lastDone);
		Assert.Equal(zip.Length, lastSize);
		Assert.False(failed);
		Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "c1.zip2*"));

		// Version 100 is kept on disk: it loads again after the server lost the file; version 101 does not.
		Texture2D[] tex = new Texture2D[3];
		bool done = false;
		runner.StartCoroutine(NWWW.LoadFromCacheOrDownload(host + "/img/tile.png", 100, 0, (s, d, e) => { tex[0] = ((NWWW)e).texture; done = true; }, runner));
		StepUntil(() => done);
		File.Delete(Path.Combine(data, "img/tile.png"));
		done = false;
		runner.StartCoroutine(NWWW.LoadFromCacheOrDownload(host + "/img/tile.png", 100, 0, (s, d, e) => { tex[1] = ((NWWW)e).texture; done = true; }, runner));
		StepUntil(() => done);
		done = false;
		bool newer = true;
		runner.StartCoroutine(NWWW.LoadFromCacheOrDownload(host + "/img/tile.png", 101, 0, (s, d, e) => { newer = s; done = true; }, runner));
		StepUntil(() => done);
		Assert.Equal(4, tex[0].width);
		Assert.Equal(4, tex[1].width);
		Assert.False(newer);
	}

	[Fact]
	public void ResultsAndActionsArePostedSigned() {
		GameResult r = new GameResult {
			user = BrarezaSetting.currUser.username, playDateTime = "2024/05/01 03:04:05 PM", gameName = "C1", gameTime = 12,
			gameScore = 950, calorie = 40, key = "2024/05/01 03:04:05 PM", token = BrarezaSetting.currUser.token, eventID = "",
			sign = ResultCommiter.signParam("950", "12", "40", "2024/05/01 03:04:05 PM", "2024/05/01 03:04:05 PM", "C1", "tok1")
		};
		r.photoString.Add("R0lG");
		ResultCommiter.instance.BeginCommit();
		ResultCommiter.instance.AddResult(r);
		string[] posts = Posted(1);
		StepUntil(() => ResultCommiter.instance.queue.Count == 0);
		ActionAnalyses.instance.UploadData("C1", 3);
		posts = Posted(2);

		string[] result = posts[0].Split('\n', 2);
		Assert.StartsWith("/learners/records?tokens=tok1&", result[0]);
		Hashtable body = (Hashtable)JSON.JsonDecode(result[1]);
		string expect = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("9501240" + "2024/05/01 03:04:05 PM2024/05/01 03:04:05 PMC1tok1"))).ToLowerInvariant();
		Assert.Equal(expect, body["sign"]);
		Assert.Equal("learner1", body["user"]);
		Assert.Equal(950.0, body["gameScore"]);
		Assert.Equal("R0lG", ((ArrayList)body["photoString"])[0]);

		string[] action = posts[1].Split('\n', 2);
		Assert.StartsWith("/learners/actions?tokens=tok1&", action[0]);
		Hashtable a = (Hashtable)JSON.JsonDecode(action[1]);
		Assert.Equal("C1", a["code"]);
		Assert.Equal(3.0, a["action"]);
		Assert.Equal("", a["extra"]);
	}

	// What launching a course does not show: a missing video is "", the name picture loads, Release frees what
	// Load made, and GameInstall.data's entries read back.
	[Fact]
	public void PackageLoadsTheCourseAndInstallRecordsPersist() {
		string dir = Path.Combine(root, "course");
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(Path.Combine(dir, "record.bytes"), new byte[] { 1, 2, 3 });
		File.WriteAllText(Path.Combine(dir, "segments.json"), "[{\"startTime\":0,\"endTime\":4.5,\"name\":\"a\"},{\"startTime\":4.5,\"endTime\":9}]");
		File.WriteAllBytes(Path.Combine(dir, "name.png"), Png(8, 2));
		string json = "{\"name\":\"八段锦\",\"code\":\"B1\",\"nameTexture\":\"name.png\",\"tutorial\":{\"front\":\"tutorial.mp4\"}," +
			"\"training\":{\"front\":\"main.mp4\",\"side\":\"side.mp4\",\"record\":\"record.bytes\",\"segments\":\"segments.json\"},\"photoTimeGroup\":[[12,15.5],[40]]}";
		GamePackage p = new GamePackage();
		runner.StartCoroutine(p.Load(dir, (Hashtable)JSON.JsonDecode(json), runner));
		Assert.Equal(("", 8, 15.5f), (p.tutorial.side, p.nameTexture.width, (float)((ArrayList)p.photoTimeGroup[0])[1]));
		Assert.Equal(new byte[] { 1, 2, 3 }, p.training.recordBytes);
		Texture2D name = p.nameTexture;
		p.Release();
		EngineHost.Step();
		Assert.True(name == null);
		Assert.Null(p.training.recordBytes);

		// GameInstall.data keeps each installed package as JSON (as GameManager.save/load do).
		InstalledGame ig = new InstalledGame { md5 = "abc", name = "八段锦", version = 1002000 };
		ig.gameID.Add("L7");
		InstalledGame back = new InstalledGame((Hashtable)JSON.JsonDecode(JSON.JsonEncode(ig.ToHashtable())));
		Assert.Equal(1002000, back.version);
		Assert.Equal("L7", back.gameID[0]);
		Assert.Equal(Application.persistentDataPath + "/GameInstall/abc", back.path);
	}

	[Fact]
	public void MessageBoxClicksAndEscape() {
		string said = "";
		MessageBox box = MessageBox.instance;
		box.SetTitle("公告");
		box.ShowOkCancel("@<<<长文", "确定", "取消", () => said += "ok", () => said += "cancel");
		Assert.True(box.IsShow() && box.alignLeft && box.message == "长文" && box.title == "公告");
		Assert.False(UICamera.IsCurrentDialog(null));
		box.OnOk();
		Assert.Equal("ok", said);
		Assert.False(box.IsShow());
		Assert.True(UICamera.IsCurrentDialog(null));

		box.ShowOK("下载失败", "确定", () => said += "!");
		Assert.Null(box.cancelText);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Assert.False(box.IsShow());
		box.escCancel = false;
		box.ShowOkCancel("您确定要退出吗？", "退出", "取消", Application.Quit, null);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Assert.True(box.IsShow());
		box.OnOk();
		Assert.True(EngineHost.QuitRequested);
		Assert.Equal("ok", said);

	}

	[Fact]
	public void MoviePlaysFromTheServerOrOpensInTheBrowser() {
		Put("vod/ad.mp4", Mp4());
		ADmoviectrl movie = ADmoviectrl.instance;
		movie.init();
		movie.Playmovie(host + "/vod/ad.mp4");
		RenderHeads.Media.AVProVideo.MediaPlayer player = movie.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
		StepUntil(() => ((RenderHeads.Media.AVProVideo.IMediaControl)player).IsPlaying());
		Assert.EndsWith(".mp4", player.m_VideoPath);
		Assert.True(UICamera.IsCurrentDialog(movie.gameObject));
		EngineHost.RunFor(2);
		Assert.False(UICamera.IsCurrentDialog(movie.gameObject));

		movie.Playmovie(host + "/vod/none.mp4");
		StepUntil(() => EngineHost.OpenedUrls.Count > 0);
		Assert.Equal(host + "/vod/none.mp4", EngineHost.OpenedUrls[0]);
		UpdateClient.Instance.DownloadNewVersion();
		Assert.Equal(host + "/download", EngineHost.OpenedUrls[1]);
	}
}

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

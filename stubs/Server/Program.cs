// Stand-in for the game's web server: answers GETs with files from a data folder and stores POST bodies.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

// GET /P (query ignored) answers DATA_FOLDER/P or DATA_FOLDER/P.json, else 404; each POST body is
// kept as DATA_FOLDER/posted/NNNN.txt (first line: path and query) and answered with {"status":true}.
public class GameServer {
	string dataFolder;
	int port;
	HttpListener listener;
	int posted;

	public GameServer(string dataFolder, int port) {
		this.dataFolder = Path.GetFullPath(dataFolder);
		this.port = port;
	}

	public void Start() {
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop() {
		listener.Close();
	}

	async Task Serve() {
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = await listener.GetContextAsync();
			} catch (Exception) {
				return; // stopped
			}
			_ = Task.Run(() => Handle(ctx));
		}
	}

	void Handle(HttpListenerContext ctx) {
		HttpListenerResponse res = ctx.Response;
		try {
			if (ctx.Request.HttpMethod == "POST") {
				Save(ctx.Request.Url.PathAndQuery, ctx.Request.InputStream);
				Send(res, 200, "application/json", new MemoryStream(Encoding.UTF8.GetBytes("{\"status\":true}")));
				return;
			}
			string file = Path.Combine(dataFolder, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/'));
			if (!File.Exists(file)) file += ".json";
			if (File.Exists(file)) Send(res, 200, ContentType(file), File.OpenRead(file));
			else Send(res, 404, "text/plain", new MemoryStream(Encoding.UTF8.GetBytes("not found")));
		} catch (Exception e) {
			Console.Error.WriteLine("Game-server stand-in: " + e.Message);
			res.Abort();
		}
	}

	void Save(string pathAndQuery, Stream body) {
		string dir = Path.Combine(dataFolder, "posted");
		lock (this) {
			Directory.CreateDirectory(dir);
			string file;
			do file = Path.Combine(dir, (++posted).ToString("0000") + ".txt");
			while (File.Exists(file));
			using (FileStream fs = File.Create(file)) {
				byte[] line = Encoding.UTF8.GetBytes(pathAndQuery + "\n");
				fs.Write(line, 0, line.Length);
				body.CopyTo(fs);
			}
		}
	}

	static void Send(HttpListenerResponse res, int status, string type, Stream body) {
		using (body) {
			res.StatusCode = status;
			res.ContentType = type;
			res.ContentLength64 = body.Length;
			body.CopyTo(res.OutputStream);
		}
		res.Close();
	}

	static string ContentType(string file) {
		switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".json": return "application/json";
			case ".png": return "image/png";
			case ".jpg": return "image/jpeg";
			case ".zip": return "application/zip";
			case ".mp4": return "video/mp4";
			default: return "application/octet-stream";
		}
	}
}

static class Program {
	static int Main(string[] args) {
		if (args.Length != 2) {
			Console.Error.WriteLine("usage: Server DATA_FOLDER PORT");
			return 1;
		}
		new GameServer(args[0], int.Parse(args[1])).Start();
		Console.WriteLine("Game-server stand-in: serving " + Path.GetFullPath(args[0]) + " on http://127.0.0.1:" + args[1] + "/");
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}

// The host's part for the lesson tests: an installed video course, and the scenes it loads ("Loading" and "Game"
// as the example builds them; "Main" and "NewGameUI" empty).
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

static class LessonRig {
	public const string Md5 = "0123456789abcdef0123456789abcdef";
	// The scene the last load of "Game" built.
	public static LessonScene Scene;

	// Segments of the 8 s routine in three groups; help replays each one's part of the 60 s tutorial.
	const string Segments = "[{\"startTime\":0,\"endTime\":2,\"name\":\"A\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,\"group\":1,\"tutorialStart\":10,\"tutorialEnd\":12},"
		+ "{\"startTime\":2,\"endTime\":4,\"name\":\"B\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,\"group\":2,\"tutorialStart\":20,\"tutorialEnd\":22},"
		+ "{\"startTime\":4,\"endTime\":8,\"name\":\"C\",\"excellent\":0.9,\"good\":0.8,\"normal\":0.6,\"group\":3,\"tutorialStart\":30,\"tutorialEnd\":32}]";

	public static void Reset() {
		MotionRig.Reset();
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", MotionRig.Frames(8, MotionRig.Player));
		GameConfig.screenMode = GameConfig.ScreenMode.Two;
		GameConfig.tipMode = GameConfig.TipMode.Smart;
		GameConfig.usegif = GameConfig.enableUseGif = GameConfig.enableUpload = true;
		GameStart.currPackage = null;
		BrarezaSetting.instance._currUser = new User("tok", "learner");
		EngineHost.RegisterScene("Loading", LobbyScene.Loading);
		EngineHost.RegisterScene("Main", () => new GameObject("Lobby"));
		EngineHost.RegisterScene("NewGameUI", () => {});
	}

	// A video course as GameManager finds it installed (GameInstall/<md5>/: package.json, MP4s holding only
	// moov/mvhd, the trainer's record and segments) and its catalogue entry, paid or not.
	public static DownloadableGame Install(bool paid, int type = 4) {
		string dir = Application.persistentDataPath + "/GameInstall/" + Md5;
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(dir + "/main.mp4", Mp4(8));
		File.WriteAllBytes(dir + "/side.mp4", Mp4(8));
		File.WriteAllBytes(dir + "/tutorial.mp4", Mp4(60));
		File.WriteAllText(dir + "/Version.txt", "1.0");
		File.WriteAllText(dir + "/segments.json", Segments);
		NativeCamera.ImageArray rec = new NativeCamera.ImageArray(new NativeCamera.Size(40, 30), 2);
		Texture2D t = new Texture2D(40, 30, TextureFormat.RGBA32, false);
		Color32[] px = new Color32[1200];
		for (int k = 0; k < 16; k++) {
			for (int i = 0; i < px.Length; i++) px[i] = MotionRig.Player(k, i % 40 * 4, (29 - i / 40) * 4) ? new Color32(255, 255, 255, 255) : new Color32(0, 0, 0, 255);
			t.SetPixels32(px);
			rec.addImage(t);
		}
		rec.save(dir + "/record.bytes");
		File.WriteAllBytes(dir + "/name.png", new Texture2D(8, 2, TextureFormat.RGBA32, false).EncodeToPNG());
		File.WriteAllText(dir + "/package.json", "{\"name\":\"晨练\",\"code\":\"C100\",\"nameTexture\":\"name.png\",\"tutorial\":{\"front\":\"tutorial.mp4\"},"
			+ "\"training\":{\"front\":\"main.mp4\",\"side\":\"side.mp4\",\"record\":\"record.bytes\",\"segments\":\"segments.json\"},\"photoTimeGroup\":[[1],[2],[3]]}");
		InstalledGame ig = new InstalledGame { md5 = Md5, name = "晨练", version = 1 };
		ig.gameID.Add("L100");
		GameManager.installGames.Clear();
		GameManager.installGames[Md5] = ig;
		DownloadableGame g = new DownloadableGame(new Hashtable { { "name", "晨练" }, { "code", "C100" }, { "id", "101" }, { "layout_id", "L100" },
			{ "md5", Md5 }, { "paid", paid }, { "type", type }, { "version", 1 }, { "param", "time=1&fitnessType=x" } });
		GameManager.gamelist.Clear();
		GameManager.gamelist["课程"] = new List<DownloadableGame> { g };
		return g;
	}

	// An MP4 header only: moov > mvhd (version 0), timescale 1000, the duration in ms.
	public static byte[] Mp4(int seconds) {
		byte[] b = new byte[36];
		BinaryPrimitives.WriteInt32BigEndian(b, 36);
		Encoding.ASCII.GetBytes("moov").CopyTo(b, 4);
		BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(8), 28);
		Encoding.ASCII.GetBytes("mvhd").CopyTo(b, 12);
		BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(28), 1000);
		BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(32), seconds * 1000);
		return b;
	}

	// Installs the course and starts it as the lobby does (UIGameListItem.LoadNext), in the given mode.
	public static LessonScene Play(bool paid, GameMode.GameModeType mode, bool oldTutorial = false) {
		DownloadableGame g = Install(paid);
		EngineHost.RegisterScene("Game", () => Scene = LessonScene.Game(oldTutorial));
		GameMode.gameMode = mode;
		Loading.loadGameCode = g.layoutID;
		Loading.gameMD5 = g.md5;
		Loading.myGameCode = g.code;
		Loading.LoadLevel("Game");
		EngineHost.RunFor(0.5f);
		return Scene;
	}

	// A lobby tile of the catalogue, filled by SetGame.
	public static UIGameListItem Item(DownloadableGame g) {
		UIGameListItem it = LobbyScene.Tile(null);
		it.SetGame(g);
		return it;
	}
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;
using static Build;

// Entry and lobby refresh, tag tabs, course install, delete and my lessons, the old tile
// and the clock, through the lobby scene as the Inspector wires it, driven by the user's keys and clicks.
public class LobbyFlowTests : LobbyServerTest {
	LobbyScene s;
	Lobby lobby => s.lobby;
	LobbyUI ui => s.ui;
	PlayMakerFSM fsm => s.fsm;
	string md5;
	MessageBox box;

	public LobbyFlowTests() {
		box = MessageBox.instance;
		GameManager.installGames.Clear();
		GameManager.gamelist.Clear();
		GameManager.mygamelist.Clear();
		// GameManager's install loop lives on the object its static constructor made; after an engine
		// reset, the host runs it again.
		if (GameObject.Find("GameManager") == null)
			runner.StartCoroutine(GameManager.DoGameDownloadAndInstall(runner));
		byte[] zip = Zip(("package.json", "{\"name\":\"八段锦\",\"code\":\"C1\"}"), ("Version.txt", "1.0"));
		md5 = Convert.ToHexString(MD5.HashData(zip)).ToLowerInvariant();
		Put("files/c1.zip", zip);
		Put("files/main.mp4", LessonRig.Mp4(2));
		foreach (string img in new[] { "head", "banner", "c1", "guide" })
			Put("img/" + img + ".png", Png(2, 2));
		string pkg = "{'url':'{H}/files/c1.zip','version':'1.1','md5':'{M}','image_url':'{H}/img/c1.png','image_version':'1','guide_image_url':'{H}/img/guide.png','size':1048576,'main_vod':{'url':'{H}/files/main.mp4','size':36}}";
		Func<string, string, string, string> game = (name, code, layout) => "{'name':'" + name + "','code':'" + code + "','popular':3,'id':'" + code + "','layout_id':'" + layout +
			"','params':'time=6','paid':false,'free':true,'type':{'value':4},'layout':{'value':1},'games_package':" + pkg + "}";
		Json("learners/info.json", "{'status':true,'detail':{'nickname':'小明','vip':1,'head_image_url':'{H}/img/head.png','banner_url':'{H}/img/banner.png'}}");
		Json("learners/games.json", "{'status':true,'detail':{'games':[{'code':'C1'}]}}");
		Json("learners/statistics.json", "{'status':true,'detail':{'statistics':{'days':3}}}");
		Json("learners/posts/top/system.json", "{'status':true,'detail':{'posts':[{'title':'公告','content':'欢迎'}]}}");
		Json("learners/games/tags.json", "{'status':true,'results':[{'name':'推荐','games':[" + game("八段锦", "C1", "L1") + "," + game("五禽戏", "C2", "C2") + "]},{'name':'瑜伽','games':[]}]}");
		Json("learners/games/C1/package.json", "{'status':true,'result':" + pkg + "}");
		Json("learners/games/C2/package.json", "{'status':true,'result':" + pkg + "}");
	}

	void Json(string path, string text) {
		Put(path, text.Replace('\'', '"').Replace("{H}", host).Replace("{M}", md5));
	}

	static byte[] Zip(params (string name, string text)[] files) {
		MemoryStream ms = new MemoryStream();
		using (ZipOutputStream z = new ZipOutputStream(ms)) {
			foreach (var f in files) {
				z.PutNextEntry(new ZipEntry("c1/" + f.name));
				byte[] b = Encoding.UTF8.GetBytes(f.text);
				z.Write(b, 0, b.Length);
			}
		}
		return ms.ToArray();
	}

	static void Press(KeyCode key) {
		EngineHost.PressKey(key);
		EngineHost.Step();
	}

	static void Click(string name) {
		Assert.True(EngineHost.Click(name), name);
		EngineHost.Step();
	}

	// Entry, then the first (full) refresh, which ends with the system post; Return closes it.
	void EnterLobby() {
		PlayerPrefs.SetString("old", "x");
		s = LobbyScene.Main();
		StepUntil(() => box.IsShow() && !AppStatus.instance.gameObject.activeSelf);
		Press(KeyCode.Return);
		Assert.False(box.IsShow());
	}

	[Fact]
	public void EntryAndRefreshLoadTheLearnerAndTheCatalogue() {
		Json("learners/records.json", "{'status':true,'detail':{'records':[{'game':{'code':'C1'},'created_at':'2024-05-01 08:00:00','score':7000}]}}");
		EnterLobby();
		Assert.Equal(("", 0), (PlayerPrefs.GetString("old", ""), PlayerPrefs.GetInt("needclear", 1)));	// cleared once: later starts keep them
		Assert.Equal("Lobby", fsm.ActiveStateName);
		Assert.Equal("小明", ui.nickname.text);
		Assert.Equal(2, ui.icon.mainTexture.width);
		Assert.NotNull(ui.banner.mainTexture);
		Assert.True(ui.vipImg.gameObject.activeSelf);
		Assert.Equal("days: 3", ui.userDialog.statistics.text);
		Assert.Equal(new[] { "C1" }, BrarezaSetting.currUser.userGames);
		Assert.Equal(2, GameManager.gamelist["推荐"].Count);
		Assert.False(BrarezaSetting.currUser.newuser);
		Assert.Single(BrarezaSetting.currUser.gameRecords); // held for the lesson result's history

		// A returning learner: the profile is kept, only the statistics are fetched again; no second post.
		Json("learners/statistics.json", "{'status':true,'detail':{'statistics':{'days':4}}}");
		Json("learners/info.json", "{'status':true,'detail':{'nickname':'改名'}}");
		Put("learners/records.json", "<html>");   // not JSON: the records held stay
		lobby.OnEnter();
		StepUntil(() => ui.userDialog.statistics.text == "days: 4" && !AppStatus.instance.gameObject.activeSelf);
		Assert.Equal("小明", ui.nickname.text);
		Assert.Single(BrarezaSetting.currUser.gameRecords);
		Assert.False(box.IsShow());
	}

	[Fact]
	public void SilentServerGetsRetryOrQuitAfter15Seconds() {
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		Environment.SetEnvironmentVariable("API_HOST", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
		try {
			s = LobbyScene.Main();
			EngineHost.RunFor(14, 0.5f);
			Assert.False(box.IsShow());
			EngineHost.RunFor(2, 0.5f);
			Assert.Equal("网络连接不稳定\n请重新连接网络后重试", box.message);
			Assert.False(AppStatus.instance.gameObject.activeSelf);
			box.OnCancel();
			Assert.True(EngineHost.QuitRequested);
		} finally {
			silent.Stop();
		}
	}

	[Fact]
	public void TabsMyPageSettingsAndTheBarsButtons() {
		string camA = Directory.CreateDirectory(Path.Combine(root, "camA")).FullName, camB = Directory.CreateDirectory(Path.Combine(root, "camB")).FullName;
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", camA + ":" + camB);
		GameConfig.tipMode = GameConfig.TipMode.Smart;
		ConfigDialog.instance.Hide();
		EnterLobby();
		Assert.Equal(new[] { "我的", "推荐", "瑜伽" }, ui.tagList.items.Select(t => t.text));
		Assert.Equal("推荐", ui.tagList.activeItem.text);
		Assert.Equal(new[] { "八段锦", "五禽戏" }, ui.gameListNormal.items.Select(t => t.textLabel.text));
		Assert.Equal(ui.gameListNormal.items[0].gameObject, ui.gameListHelper.onRight);

		PlayerPrefs.SetString("lastgames", "C2;L1");
		Press(KeyCode.UpArrow);
		Press(KeyCode.Return);
		Assert.Equal("我的", ui.tagList.activeItem.text);
		Assert.True(ui.myInfoUI.gameObject.activeSelf);
		Assert.False(ui.gameListNormal.gameObject.activeSelf);
		Assert.Equal("五禽戏", lobby.lastgames[0].GetComponent<UIGameListItem>().textLabel.text);
		Assert.Equal("八段锦", lobby.lastgames[1].GetComponent<UIGameListItem>().textLabel.text);

		// The settings: keys and a click change the rows; Escape saves and closes the dialog, not opening the exit prompt
		// too (the dialog is older than the lobby, as after a lesson).
		Click("settings");
		Assert.Contains(Posted(3), p => p.Contains("\"点击设置\""));
		Func<string, string> row = key => GameObject.Find("ConfigDialog/" + key).GetComponent<UILabel>().text;
		Assert.Equal(("智能", camA, "打开"), (row("tipMode"), row("defaultCamera"), row("enableAutoLogin")));
		foreach (KeyCode k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow })
			Press(k);   // tip mode on; down to the camera: the second one
		Click("ConfigDialog/enableAutoLogin");
		Assert.Equal(("打开", camB, "关闭"), (row("tipMode"), row("defaultCamera"), row("enableAutoLogin")));
		Press(KeyCode.Escape);
		EngineHost.RunFor(0.2f);
		Assert.False(ConfigDialog.instance.gameObject.activeSelf || box.IsShow());
		Assert.Equal((1, camB, 0), (PlayerPrefs.GetInt("tipMode", 0), PlayerPrefs.GetString("defaultCamera", ""), PlayerPrefs.GetInt("enableAutoLogin", 1)));
		Click("bbs");
		Click("shop");
		Assert.Equal(host + "/learners/tokens/authenticate?tokens=tok1&redirect=/shop", EngineHost.OpenedUrls[1]);
		Press(KeyCode.Escape);
		EngineHost.RunFor(0.2f);
		Assert.Equal("您确定要退出吗？", box.message);
		Press(KeyCode.Escape);
		Assert.True(box.IsShow());
	}

	// From the tab: right to the first tile, down to the index-th, Return opens its page.
	UIGameListItem OpenCourse(int index) {
		UIGameListItem tile = ui.gameListNormal.items[index];
		Press(KeyCode.RightArrow);
		for (int i = 0; i < index; i++) Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		StepUntil(() => tile.infopage.activeSelf && !AppStatus.instance.gameObject.activeSelf);
		return tile;
	}

	void Install(UIGameListItem tile) {
		Click("download");
		Assert.Equal("是否要下载并安装此更新", box.message);
		Press(KeyCode.Return);
		StepUntil(() => tile.progressLabel.text == "安装成功 ");
	}

	[Fact]
	public void CourseDownloadsUnpacksAndRegisters() {
		EnterLobby();
		UIGameListItem tile = OpenCourse(0);
		Assert.Equal("下载课程(1M)", tile.dlbtn.GetComponentInChildren<UILabel>().text);
		// A cached zip that another program holds (it cannot be read) is downloaded again.
		Directory.CreateDirectory(Application.persistentDataPath + "/tmp");
		using FileStream held = new FileStream(Application.persistentDataPath + "/tmp/C1.zip", FileMode.Create, FileAccess.Write, FileShare.None);
		Install(tile);
		string dir = Application.persistentDataPath + "/GameInstall/" + md5;
		Assert.Equal(UIGameListItem.ItemStatus.CanPlay, tile.gameStatus);
		Assert.Equal(1f, tile.percentSprite.value);
		Assert.True(File.Exists(dir + "/package.json"));
		Assert.Equal(LessonRig.Mp4(2), File.ReadAllBytes(dir + "/main.mp4"));
		Assert.False(File.Exists(Application.persistentDataPath + "/tmp/C1.zip"));
		Assert.Contains("\"L1\"", File.ReadAllText(Application.persistentDataPath + "/GameInstall/GameInstall.data"));
		Assert.Contains("L1", GameManager.mygamelist);
		Assert.Contains(Posted(3), p => p.StartsWith("/learners/actions") && p.Contains("\"action\":3"));

		// A course made for a newer client: its train button offers the client's download page instead.
		File.WriteAllText(dir + "/Version.txt", "2.0");
		Press(KeyCode.Escape);
		Press(KeyCode.LeftArrow);
		OpenCourse(0);
		Click("train");
		Assert.Equal("运行本游戏需要客户端新版本\n是否下载新版客户端", box.message);
		Press(KeyCode.Return);
		Assert.Equal(host + "/download", Assert.Single(EngineHost.OpenedUrls));
	}

	// A course's package info that says no, and later one that never comes: retry or quit after 10 s.
	[Fact]
	public void FailedOrSilentCoursePageRequestGetsRetryOrQuit() {
		Json("learners/games/C1/package.json", "{'status':false}");
		EnterLobby();
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		StepUntil(() => !AppStatus.instance.gameObject.activeSelf);
		EngineHost.RunFor(10, 0.5f);
		Assert.Equal("网络连接不稳定\n请重新连接网络后重试", box.message);
		File.Copy(Path.Combine(data, "learners/games/C2/package.json"), Path.Combine(data, "learners/games/C1/package.json"), true);
		Press(KeyCode.Return);   // retry
		StepUntil(() => ui.gameListNormal.items[0].infopage.activeSelf && !AppStatus.instance.gameObject.activeSelf);
		Press(KeyCode.Escape);
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		Environment.SetEnvironmentVariable("API_HOST", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
		try {
			Press(KeyCode.Return);
			EngineHost.RunFor(10, 0.5f);
			Assert.True(box.IsShow());
		} finally {
			silent.Stop();
		}
	}

	// A movie tile (type 6) plays its movie from the server, and opens it in the browser when it cannot be had.
	[Fact]
	public void MovieTilePlaysItsMovieOrOpensItInTheBrowser() {
		Put("vod/ad.mp4", LessonRig.Mp4(1));
		Json("learners/games/tags.json", "{'status':true,'results':[{'name':'推荐','games':[{'name':'广告','code':'AD','popular':0,'id':'AD','layout_id':'AD','params':'','paid':false,'free':true,'type':{'value':6},'layout':{'value':1},'games_package':null}]}]}");
		Json("learners/games/AD/package.json", "{'status':true,'result':{'url':'','version':'1','md5':'','tutorial_vod':{'url':'{H}/vod/ad.mp4','size':36,'md5':'m6'}}}");
		EnterLobby();
		RenderHeads.Media.AVProVideo.IMediaControl movie = ADmoviectrl.instance.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>().Control;
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		StepUntil(() => movie.IsPlaying());
		Assert.True(UICamera.IsCurrentDialog(ADmoviectrl.instance.gameObject));
		EngineHost.RunFor(1.2f);
		Assert.True(UICamera.IsCurrentDialog(null));

		Json("learners/games/AD/package.json", "{'status':true,'result':{'url':'','version':'1','md5':'','tutorial_vod':{'url':'{H}/vod/none.mp4','size':36,'md5':'m6'}}}");
		Press(KeyCode.Return);
		StepUntil(() => EngineHost.OpenedUrls.Count > 0);
		Assert.Equal(host + "/vod/none.mp4", EngineHost.OpenedUrls[0]);
	}

	[Fact]
	public void CachedZipNewerVersionSharedPackageAndFailedDownload() {
		EnterLobby();
		// A cached zip with the right MD5 is used; the server has none.
		Directory.CreateDirectory(Application.persistentDataPath + "/tmp");
		byte[] zip = File.ReadAllBytes(Path.Combine(data, "files/c1.zip"));
		File.Move(Path.Combine(data, "files/c1.zip"), Application.persistentDataPath + "/tmp/C2.zip");
		UIGameListItem c2 = OpenCourse(1);
		Install(c2);
		Assert.True(File.Exists(GameManager.installGames[md5].path + "/Version.txt"));

		// The same package listed by L1: installed without a download (TipInstall), once Escape closed C2's page.
		Press(KeyCode.Escape);
		Press(KeyCode.UpArrow);
		Press(KeyCode.LeftArrow);
		UIGameListItem c1 = OpenCourse(0);
		Assert.Equal(UIGameListItem.ItemStatus.NeedContinue, c1.gameStatus);
		Click("download");
		Assert.Equal(new object[] { "C2", "L1" }, GameManager.installGames[md5].gameID.ToArray());

		// A newer catalogue version asks for an update.
		GameManager.installGames[md5].version = 1;
		c1.SetGame(GameManager.GetGameInfo("L1"));
		Assert.Equal(UIGameListItem.ItemStatus.NeedUpdate, c1.gameStatus);

		// The zip cannot be had, then it does not match its MD5, then a video cannot be had: the failure notice,
		// then NeedUpdate, nothing installed and the download offered again.
		GameManager.installGames.Clear();
		Press(KeyCode.Escape);
		Press(KeyCode.LeftArrow);
		c1 = OpenCourse(0);
		for (int i = 0; i < 3; i++) {
			if (i > 0)
				Put("files/c1.zip", i == 1 ? Zip(("Version.txt", "2.0")) : zip);
			if (i == 2)
				File.Delete(Path.Combine(data, "files/main.mp4"));
			Click("download");
			Press(KeyCode.Return);
			StepUntil(() => !GameManager.IsInstalling());
			Assert.Equal("下载失败, 请稍候再试", box.message);
			Press(KeyCode.Return);
			Assert.Equal(UIGameListItem.ItemStatus.NeedUpdate, c1.gameStatus);
			Assert.Empty(GameManager.installGames);
			Assert.True(c1.dlbtn.activeSelf && !c1.jindutiao.activeSelf);
		}
	}

	[Fact]
	public void PackageThatCannotBeUnpackedIsNotInstalled() {
		// The zip's files lie outside a top folder; the package info has its MD5.
		MemoryStream ms = new MemoryStream();
		using (ZipOutputStream z = new ZipOutputStream(ms))
			z.PutNextEntry(new ZipEntry("Version.txt"));
		Put("files/c1.zip", ms.ToArray());
		string f = Path.Combine(data, "learners/games/C1/package.json");
		Put("learners/games/C1/package.json", File.ReadAllText(f).Replace(md5, Convert.ToHexString(MD5.HashData(ms.ToArray())).ToLowerInvariant()));
		EnterLobby();
		UIGameListItem c1 = OpenCourse(0);
		Click("download");
		Press(KeyCode.Return);
		StepUntil(() => !GameManager.IsInstalling());
		Assert.Equal(UIGameListItem.ItemStatus.NeedUpdate, c1.gameStatus);
		Assert.Empty(GameManager.installGames);
	}

	[Fact]
	public void DeleteKeepsASharedPackageAndMyLessonsListInstalledCourses() {
		Directory.CreateDirectory(Application.persistentDataPath + "/GameInstall/" + md5);
		InstalledGame ig = new InstalledGame { md5 = md5, name = "八段锦", version = 1001000 };
		ig.gameID.Add("L1");
		ig.gameID.Add("C2");
		GameManager.installGames[md5] = ig;
		EnterLobby();
		// After a purchase the lobby's next entry reloads the catalogue.
		GameManager.hasbuygame = true;
		lobby.OnEnter();
		StepUntil(() => !AppStatus.instance.gameObject.activeSelf);
		Press(KeyCode.UpArrow);
		Press(KeyCode.Return);
		Click("mylessons");
		UIGameList[] pages = { GameObject.Find("mylesson/list").GetComponent<UIGameList>(), null };
		Assert.Equal("我的课程（2）", pages[0].transform.parent.GetChild(0).GetChild(0).GetComponent<UILabel>().text);
		Assert.StartsWith("剩余空间：", pages[0].transform.parent.Find("TopPanel/text/DiskLabel").GetComponent<UILabel>().text);
		Assert.Equal(pages[0].items[0].gameObject, pages[0].transform.parent.Find("deleteKeys").GetComponent<UIKeyNavigation>().onDown);
		Press(KeyCode.Escape);
		Assert.False(pages[0].gameObject.activeInHierarchy);

		Click("deletelessons");
		pages[1] = GameObject.Find("deletelesson/list").GetComponent<UIGameList>();
		Click("deletelesson/list/clip/root/tile(Clone)");
		Press(KeyCode.Return);
		StepUntil(() => pages[1].items.Count == 1);
		Assert.Equal(new object[] { "C2" }, ig.gameID.ToArray());
		Assert.True(Directory.Exists(ig.path));

		Click("deletelesson/list/clip/root/tile(Clone)");
		Press(KeyCode.Return);
		StepUntil(() => pages[1].items.Count == 0);
		Assert.False(Directory.Exists(ig.path));
		Assert.Equal("删除课程(0)", pages[1].transform.parent.GetChild(0).GetChild(0).GetComponent<UILabel>().text);
		Assert.DoesNotContain(md5, File.ReadAllText(Application.persistentDataPath + "/GameInstall/GameInstall.data"));
	}

	[Fact]
	public void OldTileInstallsAndPlaysAndTheClockShowsTheTime() {
		EnterLobby();
		Assert.Contains(GameObject.Find("timer/time").GetComponent<UILabel>().text, new[] { DateTime.Now.AddMinutes(-1).ToString("HH:mm"), DateTime.Now.ToString("HH:mm") });
		GameItem old = Add<GameItem>("old", null);
		old.gameIcon = Add<UITexture>("icon", old.transform);
		old.status = Add<UILabel>("status", old.transform);
		old.gameObject.AddComponent<UIButton>();
		old.lobby = lobby;
		// The old tile finds its course by code through GetGameInfo (a layout id lookup): C2's are equal.
		old.SetGame(GameManager.GetGameInfo("C2"));
		Assert.Equal("未安装", old.status.text);
		old.Select();
		Press(KeyCode.Return);
		StepUntil(() => old.status.text == "安装成功 ");
		Assert.Equal(2, old.gameIcon.mainTexture.width);
		old.Select();
		Assert.Equal("C2", GameInformation.currGame.code);
		Assert.Equal("Game", fsm.ActiveStateName);
	}
}

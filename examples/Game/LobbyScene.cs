// The lobby scene "Main" and the "Loading" scene, laid out as the Inspector wires them (the tests build them here too).
using System.Collections.Generic;
using privodex.fenvitix.fs;
using UnityEngine;

public class LobbyScene {
	// The tab prefab's wiring: turning its toggle on clicks the tab.
	public class TabWire : MonoBehaviour {
		void Awake() {
			GetComponent<UIToggle>().onChange = new List<EventDelegate> { new EventDelegate(GetComponent<UITabItem>().Click) };
		}
	}

	// The tile prefab's wiring: a click opens the course (on the delete page's tiles: deletes it); the course page's
	// tutorial button plays the tutorial and its exit button closes the page.
	public class TileWire : MonoBehaviour {
		public bool delete;

		void Awake() {
			UIGameListItem t = GetComponent<UIGameListItem>();
			GetComponent<UIButton>().onClick = new List<EventDelegate> { new EventDelegate(delete ? t.DeleteGame : t.Click) };
			t.tutorialbtn.onClick = new List<EventDelegate> { new EventDelegate(t.DoPlay) };
			t.infopic.transform.Find("exit").GetComponent<UIButton>().onClick = new List<EventDelegate> { new EventDelegate(t.close) };
		}
	}

	public Lobby lobby;
	public LobbyUI ui;
	public PlayMakerFSM fsm;

	public static void Loading() {
		new GameObject("Loading").AddComponent<Loading>();
	}

	public static T Make<T>(string name, Transform parent) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// A course tile (the list's prefab).
	public static UIGameListItem Tile(Transform parent) {
		UIGameListItem t = Make<UIGameListItem>("tile", parent);
		Transform tr = t.transform;
		t.gameObject.AddComponent<UIKeyNavigation>();
		t.gameObject.AddComponent<UIButton>();
		t.textLabel = Make<UILabel>("name", tr);
		t.mainTexture = Make<UITexture>("image", tr);
		t.cornerTexture = Make<UITexture>("corner", tr);
		t.star = Make<UILabel>("star", tr);
		t.progressLabel = Make<UILabel>("progress", tr);
		t.percentSprite = Make<UIProgressBar>("bar", tr);
		t.download = Make<Transform>("loading", tr).gameObject;
		t.jindutiao = Make<Transform>("progressBar", tr).gameObject;
		t.playbtn = Make<Transform>("play", tr).gameObject;
		t.infopage = Make<Transform>("info", tr).gameObject;
		Make<UITexture>("BluriningTexture", Make<Transform>("GameObject", t.infopage.transform));
		t.infopic = Make<UITexture>("pic", t.infopage.transform);
		Make<UIButton>("exit", t.infopic.transform);
		t.dlbtn = Make<BoxCollider>("download", t.infopage.transform).gameObject;
		t.dlbtn.AddComponent<UIKeyNavigation>();
		Make<UILabel>("label", t.dlbtn.transform);
		t.trainbtn = Make<UIButton>("train", t.infopage.transform);
		t.tutorialbtn = Make<UIButton>("tutorial", t.infopage.transform);
		foreach (UIButton b in new[] { t.trainbtn, t.tutorialbtn }) {
			b.gameObject.AddComponent<BoxCollider>();
			b.gameObject.AddComponent<UIKeyNavigation>();
		}
		t.tutorialbtn.GetComponent<UIKeyNavigation>().onRight = t.trainbtn.gameObject;
		t.trainbtn.GetComponent<UIKeyNavigation>().onLeft = t.tutorialbtn.gameObject;
		t.infopage.SetActive(false);
		t.jindutiao.SetActive(false);
		t.playbtn.SetActive(false);
		t.gameObject.AddComponent<TileWire>();
		return t;
	}

	// A course list: list (UIScrollView) > clip > root (UITable) > tiles.
	public static UIGameList List(string name, Transform parent) {
		UIGameList l = Make<UIGameList>(name, parent);
		l.gameObject.AddComponent<UIScrollView>();
		l.uianchor = l.gameObject.AddComponent<UIAnchor>();
		l.root = Make<UITable>("root", Make<Transform>("clip", l.transform));
		l.itemPrototype = Tile(l.transform);
		l.itemPrototype.gameObject.SetActive(false);
		return l;
	}

	// "Main": the flow (LobbyEntry, then Lobby) and the lobby's UI.
	public static LobbyScene Main() {
		LobbyScene s = new LobbyScene();
		Make<UICamera>("UICamera", null);
		GameObject flow = new GameObject("flow");
		LobbyEntry entry = flow.AddComponent<LobbyEntry>();
		Lobby lobby = s.lobby = flow.AddComponent<Lobby>();
		LobbyUI ui = s.ui = Make<LobbyUI>("lobbyUI", null);
		Transform u = ui.transform;
		lobby.landScapeUI = ui;
		ui.nickname = Make<UILabel>("nick", u);
		ui.icon = Make<UITexture>("icon", u);
		ui.icon.gameObject.AddComponent<UIKeyNavigation>();
		ui.banner = Make<UITexture>("banner", u);
		ui.vipImg = Make<UISprite>("vip", u);
		ui.vipImg.gameObject.SetActive(false);
		ui.gameListHelper = Make<UIKeyNavigation>("listKeys", u);
		ui.tagHelper = Make<UIKeyNavigation>("tagKeys", u);
		ui.tagHelper.onUp = ui.icon.gameObject;
		ui.vipBtnHelper = Make<UIKeyNavigation>("vipKeys", u);
		ui.userDialog = Make<UserDialog>("user", u);
		ui.userDialog.nickname = Make<UILabel>("nick", ui.userDialog.transform);
		ui.userDialog.statistics = Make<UILabel>("stats", ui.userDialog.transform);
		ui.userDialog.gameObject.SetActive(false);
		foreach ((string name, EventDelegate.Callback click) in new (string, EventDelegate.Callback)[] { ("settings", lobby.Config), ("bbs", lobby.GoBBS), ("shop", lobby.GoShop) })
			Make<UIButton>(name, u).onClick.Add(new EventDelegate(click));
		timer clock = Make<timer>("timer", u);
		clock.timerui = Make<UILabel>("time", clock.transform);
		// The "我的" page: nine rows (the first two open the my-lessons and delete pages), then the recent courses.
		ui.myInfoUI = Make<UIWidget>("mine", u);
		string[] rows = { "mylessons", "deletelessons", "row2", "row3", "row4", "row5", "row6", "row7", "row8" };
		foreach (string row in rows)
			Make<UIKeyNavigation>(row, ui.myInfoUI.transform).gameObject.AddComponent<UIButton>();
		lobby.lastgames = new[] { Tile(ui.myInfoUI.transform).gameObject, Tile(ui.myInfoUI.transform).gameObject };
		mylesson lessons = Make<mylesson>("lessons", u);
		UIGameList[] pages = new UIGameList[2];
		for (int i = 0; i < 2; i++) {
			Transform page = Make<Transform>(i == 0 ? "mylesson" : "deletelesson", u);
			Make<UILabel>("label", Make<Transform>("title", page));
			Make<UILabel>("DiskLabel", Make<Transform>("text", Make<Transform>("TopPanel", page)));
			Make<UISprite>("DiskBar", page.Find("TopPanel/text"));
			UIGameList list = pages[i] = List("list", page);
			list.itemPrototype.GetComponent<TileWire>().delete = i == 1;
			ui.myInfoUI.transform.GetChild(i).GetComponent<UIButton>().onClick.Add(new EventDelegate(() => lessons.activepage(list)));
			page.gameObject.SetActive(false);
		}
		lessons.deletKeyNavigation = Make<UIKeyNavigation>("deleteKeys", pages[0].transform.parent);
		ui.tagList = Make<UITab>("tags", u);
		ui.tagList.root = Make<UITable>("table", ui.tagList.transform);
		ui.tagList.scrollView = ui.tagList.gameObject.AddComponent<UIScrollView>();
		UITabItem tab = Make<UITabItem>("tab", u);
		Make<UITexture>("bg", tab.transform).height = 60;
		tab.label = Make<UILabel>("label", tab.transform);
		tab.label.gameObject.AddComponent<UIKeyNavigation>();
		tab.gameObject.AddComponent<UIToggle>().group = 1;
		tab.gameObject.AddComponent<UIKeyNavigation>();
		tab.gameObject.AddComponent<BoxCollider>();
		tab.gameObject.AddComponent<TabWire>();
		tab.gameObject.SetActive(false);
		ui.tagList.itemPrototype = tab;
		ui.tagList.onTabChange.Add(new EventDelegate(lobby.ActiveTagTab));
		ui.gameListNormal = List("list", u);
		PlayMakerFSM fsm = s.fsm = flow.AddComponent<PlayMakerFSM>();
		fsm.AddState("Entry", new LogicalFlowCaller(entry));
		fsm.AddState("Lobby", new LogicalFlowCaller(lobby));
		fsm.AddState("Game");
		fsm.AddTransition("Entry", "Next", "Lobby");
		fsm.AddTransition("Lobby", "Next", "Game");
		return s;
	}
}

// The lobby scene "Main" and the "Loading" scene, laid out as the Inspector wires them (the tests build them here too).
using System.Collections.Generic;
using privodex.fenvitix.fs;
using UnityEngine;
using static Build;

/// <summary>
/// Main builds the lobby's flow and UI and returns an instance that exposes the lobby, its UI and
/// the FSM. Tile and List build the course-list prefabs that Main uses.
/// </summary>
public class LobbyScene {
	// The tab prefab's wiring: turning its toggle on clicks the tab.
	public class TabWire : MonoBehaviour {
		void Awake() {
			// Replaces the toggle's whole onChange list with one delegate, so this needs UIToggle
			// and UITabItem to be on the object already when Awake runs.
			GetComponent<UIToggle>().onChange = new List<EventDelegate> { new EventDelegate(GetComponent<UITabItem>().Click) };
		}
	}

	// The tile prefab's wiring: a click opens (on the delete page: deletes) the course; its page's buttons.
	public class TileWire : MonoBehaviour {
		public bool delete;

		void Awake() {
			UIGameListItem t = GetComponent<UIGameListItem>();
			// The click is chosen from delete when Awake runs. A copy of the prototype wakes with
			// the delete value the prototype carried when it was copied.
			GetComponent<UIButton>().onClick = new List<EventDelegate> { new EventDelegate(delete ? t.DeleteGame : t.Click) };
			t.tutorialbtn.onClick = new List<EventDelegate> { new EventDelegate(t.DoPlay) };
			// Relies on the "exit" button that Tile creates under infopic.
			t.infopic.transform.Find("exit").GetComponent<UIButton>().onClick = new List<EventDelegate> { new EventDelegate(t.close) };
		}
	}

	public Lobby lobby;
	public LobbyUI ui;
	public PlayMakerFSM fsm;

	public static void Loading() {
		new GameObject("Loading").AddComponent<Loading>();
	}

	// A course tile (the list's prefab).
	public static UIGameListItem Tile(Transform parent) {
		UIGameListItem t = Add<UIGameListItem>("tile", parent);
		Transform tr = t.transform;
		t.gameObject.AddComponent<UIKeyNavigation>();
		t.gameObject.AddComponent<UIButton>();
		t.textLabel = Add<UILabel>("name", tr);
		t.mainTexture = Add<UITexture>("image", tr);
		t.cornerTexture = Add<UITexture>("corner", tr);
		t.star = Add<UILabel>("star", tr);
		t.progressLabel = Add<UILabel>("progress", tr);
		t.percentSprite = Add<UIProgressBar>("bar", tr);
		t.download = Go("loading", tr);
		t.jindutiao = Go("progressBar", tr);
		t.playbtn = Go("play", tr);
		t.infopage = Go("info", tr);
		Add<UITexture>("BluriningTexture", Go("GameObject", t.infopage.transform).transform);
		t.infopic = Add<UITexture>("pic", t.infopage.transform);
		Add<UIButton>("exit", t.infopic.transform);
		t.dlbtn = Add<BoxCollider>("download", t.infopage.transform).gameObject;
		t.dlbtn.AddComponent<UIKeyNavigation>();
		Add<UILabel>("label", t.dlbtn.transform);
		t.trainbtn = Add<UIButton>("train", t.infopage.transform);
		t.tutorialbtn = Add<UIButton>("tutorial", t.infopage.transform);
		foreach (UIButton b in new[] { t.trainbtn, t.tutorialbtn }) {
			b.gameObject.AddComponent<BoxCollider>();
			b.gameObject.AddComponent<UIKeyNavigation>();
		}
		// Left and right keys move between the tutorial and train buttons.
		t.tutorialbtn.GetComponent<UIKeyNavigation>().onRight = t.trainbtn.gameObject;
		t.trainbtn.GetComponent<UIKeyNavigation>().onLeft = t.tutorialbtn.gameObject;
		t.infopage.SetActive(false);
		t.jindutiao.SetActive(false);
		t.playbtn.SetActive(false);
		// Added last, so everything its Awake reads already exists.
		t.gameObject.AddComponent<TileWire>();
		return t;
	}

	// A course list: list (UIScrollView) > clip > root (UITable) > tiles.
	public static UIGameList List(string name, Transform parent) {
		// The prototype tile sits directly under the list, not under root, and is hidden.
		UIGameList l = Add<UIGameList>(name, parent);
		l.gameObject.AddComponent<UIScrollView>();
		l.uianchor = l.gameObject.AddComponent<UIAnchor>();
		l.root = Add<UITable>("root", Go("clip", l.transform).transform);
		l.itemPrototype = Tile(l.transform);
		l.itemPrototype.gameObject.SetActive(false);
		return l;
	}

	// "Main": the flow (LobbyEntry, then Lobby) and the lobby's UI.
	public static LobbyScene Main() {
		LobbyScene s = new LobbyScene();
		Add<UICamera>("UICamera", null);
		GameObject flow = new GameObject("flow");
		LobbyEntry entry = flow.AddComponent<LobbyEntry>();
		Lobby lobby = s.lobby = flow.AddComponent<Lobby>();
		LobbyUI ui = s.ui = Add<LobbyUI>("lobbyUI", null);
		Transform u = ui.transform;
		lobby.landScapeUI = ui;
		ui.nickname = Add<UILabel>("nick", u);
		ui.icon = Add<UITexture>("icon", u);
		ui.icon.gameObject.AddComponent<UIKeyNavigation>();
		ui.banner = Add<UITexture>("banner", u);
		ui.vipImg = Add<UISprite>("vip", u);
		ui.vipImg.gameObject.SetActive(false);
		ui.gameListHelper = Add<UIKeyNavigation>("listKeys", u);
		ui.tagHelper = Add<UIKeyNavigation>("tagKeys", u);
		// Pressing up from the tags moves to the user icon.
		ui.tagHelper.onUp = ui.icon.gameObject;
		ui.vipBtnHelper = Add<UIKeyNavigation>("vipKeys", u);
		ui.userDialog = Add<UserDialog>("user", u);
		ui.userDialog.nickname = Add<UILabel>("nick", ui.userDialog.transform);
		ui.userDialog.statistics = Add<UILabel>("stats", ui.userDialog.transform);
		ui.userDialog.gameObject.SetActive(false);
		foreach ((string name, EventDelegate.Callback click) in new (string, EventDelegate.Callback)[] { ("settings", lobby.Config), ("bbs", lobby.GoBBS), ("shop", lobby.GoShop) })
			Add<UIButton>(name, u).onClick.Add(new EventDelegate(click));
		timer clock = Add<timer>("timer", u);
		clock.timerui = Add<UILabel>("time", clock.transform);
		// The "我的" page: nine rows (0 and 1 open the two lesson pages), then the recent courses.
		ui.myInfoUI = Add<UIWidget>("mine", u);
		// These rows are added before the recent tiles, so GetChild(0) and GetChild(1) of myInfoUI
		// are "mylessons" and "deletelessons".
		string[] rows = { "mylessons", "deletelessons", "row2", "row3", "row4", "row5", "row6", "row7", "row8" };
		foreach (string row in rows)
			Add<UIKeyNavigation>(row, ui.myInfoUI.transform).gameObject.AddComponent<UIButton>();
		lobby.lastgames = new[] { Tile(ui.myInfoUI.transform).gameObject, Tile(ui.myInfoUI.transform).gameObject };
		mylesson lessons = Add<mylesson>("lessons", u);
		UIGameList[] pages = new UIGameList[2];
		for (int i = 0; i < 2; i++) {
			Transform page = Go(i == 0 ? "mylesson" : "deletelesson", u).transform;
			Add<UILabel>("label", Go("title", page).transform);
			Add<UILabel>("DiskLabel", Go("text", Go("TopPanel", page).transform).transform);
			Add<UISprite>("DiskBar", page.Find("TopPanel/text"));
			UIGameList list = pages[i] = List("list", page);
			// Only the second page's tiles delete courses.
			list.itemPrototype.GetComponent<TileWire>().delete = i == 1;
			// list is declared inside the loop, so each row's closure opens its own page.
			ui.myInfoUI.transform.GetChild(i).GetComponent<UIButton>().onClick.Add(new EventDelegate(() => lessons.activepage(list)));
			page.gameObject.SetActive(false);
		}
		// Placed under the "mylesson" page, which is the parent of pages[0].
		lessons.deletKeyNavigation = Add<UIKeyNavigation>("deleteKeys", pages[0].transform.parent);
		ui.tagList = Add<UITab>("tags", u);
		ui.tagList.root = Add<UITable>("table", ui.tagList.transform);
		ui.tagList.scrollView = ui.tagList.gameObject.AddComponent<UIScrollView>();
		UITabItem tab = Add<UITabItem>("tab", u);
		Add<UITexture>("bg", tab.transform).height = 60;
		tab.label = Add<UILabel>("label", tab.transform);
		tab.label.gameObject.AddComponent<UIKeyNavigation>();
		// All tabs share toggle group 1.
		tab.gameObject.AddComponent<UIToggle>().group = 1;
		tab.gameObject.AddComponent<UIKeyNavigation>();
		tab.gameObject.AddComponent<BoxCollider>();
		// Added after UIToggle and UITabItem, which its Awake reads.
		tab.gameObject.AddComponent<TabWire>();
		tab.gameObject.SetActive(false);
		ui.tagList.itemPrototype = tab;
		// A tab change calls ActiveTagTab.
		ui.tagList.onTabChange.Add(new EventDelegate(lobby.ActiveTagTab));
		ui.gameListNormal = List("list", u);
		PlayMakerFSM fsm = s.fsm = flow.AddComponent<PlayMakerFSM>();
		// Entry goes to Lobby, and Lobby goes to Game. Game has no action and no outgoing
		// transitions.
		fsm.AddState("Entry", new LogicalFlowCaller(entry));
		fsm.AddState("Lobby", new LogicalFlowCaller(lobby));
		fsm.AddState("Game");
		fsm.AddTransition("Entry", "Next", "Lobby");
		fsm.AddTransition("Lobby", "Next", "Game");
		return s;
	}
}

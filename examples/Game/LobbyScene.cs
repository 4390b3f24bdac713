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
		Make<Transform>("exit", t.infopic.transform);
		t.dlbtn = Make<BoxCollider>("download", t.infopage.transform).gameObject;
		t.dlbtn.AddComponent<UIKeyNavigation>();
		Make<UILabel>("label", t.dlbtn.transform);
		t.trainbtn = Make<UIButton>("train", t.infopage.transform);
		t.tutorialbtn = Make<UIButton>("tutorial", t.infopage.transform);
		t.infopage.SetActive(false);
		t.jindutiao.SetActive(false);
		t.playbtn.SetActive(false);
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
		ui.myInfoUI = Make<UIWidget>("mine", u);
		for (int i = 0; i < 9; i++)
			Make<UIKeyNavigation>("row" + i, ui.myInfoUI.transform);
		ui.tagList = Make<UITab>("tags", u);
		ui.tagList.root = Make<UITable>("table", ui.tagList.transform);
		ui.tagList.scrollView = ui.tagList.gameObject.AddComponent<UIScrollView>();
		UITabItem tab = Make<UITabItem>("tab", u);
		Make<UITexture>("bg", tab.transform).height = 60;
		tab.label = Make<UILabel>("label", tab.transform);
		tab.gameObject.AddComponent<UIToggle>();
		tab.gameObject.AddComponent<UIKeyNavigation>();
		tab.gameObject.AddComponent<BoxCollider>();
		tab.gameObject.AddComponent<TabWire>();
		tab.gameObject.SetActive(false);
		ui.tagList.itemPrototype = tab;
		ui.tagList.onTabChange.Add(new EventDelegate(lobby.ActiveTagTab));
		ui.gameListNormal = List("list", u);
		lobby.lastgames = new[] { Tile(u).gameObject, Tile(u).gameObject };
		PlayMakerFSM fsm = s.fsm = flow.AddComponent<PlayMakerFSM>();
		fsm.AddState("Entry", new LogicalFlowCaller(entry));
		fsm.AddState("Lobby", new LogicalFlowCaller(lobby));
		fsm.AddState("Game");
		fsm.AddTransition("Entry", "Next", "Lobby");
		fsm.AddTransition("Lobby", "Next", "Game");
		return s;
	}
}

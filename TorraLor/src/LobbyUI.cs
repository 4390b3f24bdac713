using UnityEngine;

// The lobby screen's parts, wired by the scene: the learner's bar (nickname, head icon, VIP badge,
// banner), the tag tabs, the course list, the "我的" info page and the navigation helpers.
public class LobbyUI : MonoBehaviour
{
	public UITab tagList;
	public UILabel nickname;
	public UITexture icon;
	public UITexture banner;
	public UISprite vipImg;
	// stand-ins for the blocks in key navigation: onUp/onLeft/onRight are the neighbours of the tag
	// list, the course list and the VIP button
	public UIKeyNavigation gameListHelper;
	public UIKeyNavigation tagHelper;
	public UIKeyNavigation vipBtnHelper;
	public UIGameList gameListNormal;
	// the "我的" page; its children 0, 4 and 8 start its rows
	public UIWidget myInfoUI;
	public UserDialog userDialog;
}

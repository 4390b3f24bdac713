using System.Collections.Generic;
using UnityEngine;

// A list of course tiles: Add makes a tile from itemPrototype under root (a UITable two levels below
// this object, so a tile's third parent is the list) and sets its course; the Setup*ButtonKey methods
// chain the tiles for key navigation, top down.
public class UIGameList : MonoBehaviour
{
	public UIGameListItem itemPrototype;
	public UITable root;
	public UIAnchor uianchor;
	public List<UIGameListItem> items = new List<UIGameListItem>();

	public void Clear()
	{
		foreach (UIGameListItem item in items)
		{
			item.transform.parent = null;
			Destroy(item.gameObject);
		}
		items.Clear();
	}

	// catalogue: true in the lobby's course list (the tile cannot be deleted), false on the my-lessons
	// and delete pages
	public void Add(DownloadableGame game, bool catalogue)
	{
		UIGameListItem item = Instantiate(itemPrototype);
		item.transform.parent = root.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		item.isConstant = catalogue;
		item.gameObject.SetActive(true);
		item.SetGame(game);
		items.Add(item);
	}

	// Lobby: left goes back to the tag (helper.onLeft); up from the first tile goes to helper.onUp.
	public void SetupButtonKey(UIKeyNavigation helper)
	{
		Chain(helper.onUp);
		foreach (UIGameListItem item in items)
			Nav(item).onLeft = helper.onLeft;
	}

	// My lessons: up from the first tile goes to nav (the page's button); the delete page has no such link.
	public void SetupLessonButtonKey(UIKeyNavigation nav, bool isMyLesson)
	{
		Chain(isMyLesson ? nav.gameObject : null);
	}

	void Chain(GameObject top)
	{
		for (int i = 0; i < items.Count; i++)
		{
			UIKeyNavigation k = Nav(items[i]);
			k.onUp = i > 0 ? items[i - 1].gameObject : top;
			k.onDown = i + 1 < items.Count ? items[i + 1].gameObject : null;
		}
	}

	static UIKeyNavigation Nav(UIGameListItem item)
	{
		return item.GetComponent<UIKeyNavigation>();
	}
}

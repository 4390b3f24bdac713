/*
 * Builds a horizontal or vertical strip of tab items by cloning a prototype into a UITable inside
 * a UIScrollView, and keeps the current tab in activeItem. Callers fill it with Add, arrange it
 * with Layout, and can link keyboard focus with SetButtonKey. Each item holds a back-reference to
 * this tab, and clicking an item routes through ActiveItem(UITabItem), which records the item and
 * fires onTabChange. Left and Right move the scroll view one cell width at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITab : MonoBehaviour
{
    public List<UITabItem> items = new List<UITabItem>();
    public List<EventDelegate> onTabChange = new List<EventDelegate>();

    public UITabItem itemPrototype;
    public UITable root;
    public UIScrollView scrollView;
    public UITabItem activeItem;

    public GameObject LB;
    public GameObject RB;

    /// <summary>
    /// Scroll distance per Left/Right press, in scroll view units; the default 200 makes Left
    /// scroll by -200.
    /// </summary>
    public float oneCellOffset = 200;
    
    public void Clear()
    {
        foreach (var item in items)
        {
            Destroy(item.gameObject);
        }
        items.Clear();
    }

    /// <summary>
    /// Chains items top to bottom: with 3 items, item0 goes up to up.onUp, item1 sits between item0
    /// and item2, and item2 goes down to up.onDown. The later neighbour checks overwrite the edge
    /// links for inner items. With one item, both edge links apply and the Count-2 branch never
    /// runs.
    /// </summary>
    public void SetButtonKey(UIKeyNavigation up, UIKeyNavigation down)
    {
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];

            var key = item.GetComponent<UIKeyNavigation>();
            // Left and right links are rewritten only on items whose prototype already had them
            // set.
            if (key.onLeft)
            {
                key.onLeft = up.onUp.gameObject;
            }
            if (key.onRight)
            {
                key.onRight = down.onRight.gameObject;
            }

            if (i == 0)
                key.onUp = up.onUp;
            if (i == items.Count - 1)
                key.onDown = up.onDown;

            if (i - 1 >= 0)
                key.onUp = items[i - 1].gameObject;

            if (i + 1 <= items.Count - 1)
                key.onDown = items[i + 1].gameObject;

            // On the second-to-last item, key.onDown is the last item, so up.onLeft ends up
            // pointing at the last tab.
            if (i == items.Count - 2)
                up.onLeft = key.onDown;
        }
    }
    public void Add(string v)
    {
        var go = GameObject.Instantiate(itemPrototype.gameObject);
        go.name = v;
        var item = go.GetComponent<UITabItem>();
        item.text = v;
        item.parent = this;
        // Setting Transform.parent keeps the world transform, so the local position and scale are
        // reset afterwards to sit cleanly in the table.
        item.transform.parent = root.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        go.SetActive(true);
        // An empty string gives an item with no working collider, so it shows but cannot be
        // clicked.
        item.GetComponent<Collider>().enabled = v != string.Empty;
        item.GetComponent<UIToggle>().value = false;
        items.Add(item);
    }

    public void Layout()
    {
        root.repositionNow = true;
        root.Reposition();
        scrollView.ResetPosition();
    }

    public UITabItem FindItem(string v)
    {
        // List.Find returns the first item whose label text matches, or null when none does.
        return items.Find(new System.Predicate<UITabItem>(item => item.text == v));
    }

    public void ActiveItem(string v)
    {
        var item = FindItem(v);
        if (item != null)
        {
            // Only turns on the item's toggle; activeItem and onTabChange change only through the
            // UITabItem overload.
            item.active = true;
        }
    }

    public void ActiveItem(UITabItem i)
    {
        if (i == null)
            return;

        activeItem = i;

        if (EventDelegate.IsValid(onTabChange))
        {
            EventDelegate.Execute(onTabChange);
        }
    }

    public void Scroll(int i, float o)
    {
        scrollView.Scroll(i * o);
    }

    public void Left()
    {
        Scroll(-1, oneCellOffset);
    }

    public void Right()
    {
        Scroll(1, oneCellOffset);
    }
}

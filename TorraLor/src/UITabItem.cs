/*
 * Tab entry that wraps a UILabel and a UIToggle. Its text and active state read and write those
 * components directly, and a click reports back to the owning UITab, which records it as the
 * active tab.
 */
using UnityEngine;

public class UITabItem : MonoBehaviour
{
    public string text
    {
        get
        {
            return label.text;
        }
        set
        {
            label.text = value;
        }
    }

    public bool active
    {
        get
        {
            return GetComponent<UIToggle>().value;
        }
        set
        {
            GetComponent<UIToggle>().value = value;
        }
    }

    public UITab parent;
    public UILabel label;

    void Start()
    {
        // In keyboard mode, selecting the label by navigation also counts as a click.
        if(GameConfig.enableKeboard)
            label.GetComponent<UIKeyNavigation>().clickOnSelect = true;
    }

    private bool inClick = false;
    public void Click()
    {
        parent.ActiveItem(this);
    }
}

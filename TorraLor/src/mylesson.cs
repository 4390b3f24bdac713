/*
 * Fills a course list page and shows it as a dialog, either the course list or the delete list,
 * depending on the parent's name. It loads games with one tag into the page, wires keyboard
 * navigation, sets the count header and the disk space readout for C:, and resets the scroll a
 * frame later. Escape closes whichever of the two pages is the current UICamera dialog, and
 * closepage pops the selection that activepage pushed.
 */
using UnityEngine;

using System.Runtime.InteropServices;

public class mylesson : MonoBehaviour
{

    /// <summary>
    /// Windows P/Invoke that fills free, total and total free byte counts for a drive and returns
    /// false on failure.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetDiskFreeSpaceEx", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool GetDiskFreeSpaceEx(string lpDirectoryName,
        out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes,
        out ulong lpTotalNumberOfFreeBytes);

    public GameObject myLessonUI;
    public GameObject deleteMyLessonUI;
    /// <summary>
    /// These two fields are only set by activepage and tell Update which dialog Escape should
    /// close.
    /// </summary>
    private GameObject activeMyLessonPage;
    private GameObject activeDeleteLessonPage;

    private UIGameList mPage;
    
 
    
    public UIKeyNavigation deletKeyNavigation;
    bool isMyLesson;

    void Start()
    {
    }

	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The course page is checked first, so if both count as current only it closes.
            if (activeMyLessonPage != null && UICamera.IsCurrentDialog(activeMyLessonPage))
            {
                closepage(activeMyLessonPage);
            }
            else if (activeDeleteLessonPage != null && UICamera.IsCurrentDialog(activeDeleteLessonPage))
            {
                closepage(activeDeleteLessonPage);
            }
        }
    }

    public void activepage(UIGameList page)
    {
        mPage = page;
        // The parent's object name picks the mode; any name other than "mylesson" is treated as
        // the delete page.
        if (page.transform.parent.gameObject.name == "mylesson")
        {
            activeMyLessonPage = page.transform.parent.gameObject;
            UICamera.PushSelection(activeMyLessonPage);
            isMyLesson = true;
        }
        else
        {
            activeDeleteLessonPage = page.transform.parent.gameObject;
            UICamera.PushSelection(activeDeleteLessonPage);
            isMyLesson = false;
        }
        page.transform.parent.gameObject.SetActive(true);
        page.Clear();
        
        var myLessons = GameManager.GetGameListWithTag("我的课程");
        for (int i = 0; i < myLessons.Count; i++)
        {
            page.Add(myLessons[i], false);
        }
        page.SetupLessonButtonKey(deletKeyNavigation, isMyLesson);//课程列表的向下导航
        if(page.items.Count>0)
            deletKeyNavigation.onDown = page.items[0].gameObject;

        if(isMyLesson)
            page.transform.parent.GetChild(0).GetChild(0).GetComponent<UILabel>().text = "我的课程（" + page.items.Count + "）";
        else
            page.transform.parent.GetChild(0).GetChild(0).GetComponent<UILabel>().text = "删除课程（" + page.items.Count + "）";
        page.root.repositionNow = true;
        page.root.Reposition();
        page.root.transform.localPosition = Vector3.zero;//位置设置在中心
        page.uianchor.enabled = true;

        deletKeyNavigation.gameObject.SetActive(page.items.Count>0);

        if (GameConfig.enableKeboard && page.items.Count > 0)
        {
            // In keyboard mode the first course becomes the starting selection.
            page.items[0].GetComponent<UIKeyNavigation>().startsSelected = page.items.Count > 0;
        }

        
        ulong tempFreebytesavailable;//剩余磁盘
        ulong temptotalNumberofbytes;//总磁盘
        ulong temptotalNumberofFreeBytes;
        if ( GetDiskFreeSpaceEx("C:\\", out tempFreebytesavailable, out temptotalNumberofbytes, out temptotalNumberofFreeBytes) )
        {
            // Integer division truncates, so 53687091200 bytes shows as 50 GB.
            Debug.Log("Free disk space:" + tempFreebytesavailable / 1024 / 1024 / 1024 + "GB");

            page.transform.parent.transform.Find("TopPanel/text/DiskLabel").GetComponent<UILabel>().text = "剩余空间：" + tempFreebytesavailable / 1024 / 1024 / 1024 + "GB";
            // Fill is the free-to-total ratio, for example 50 GB free of 200 GB gives 0.25.
            page.transform.parent.transform.Find("TopPanel/text/DiskBar").GetComponent<UISprite>().fillAmount = (float)(tempFreebytesavailable) / temptotalNumberofbytes;
        }

        // The scroll reset is delayed 0.1 s, so it runs after the table has been repositioned and
        // anchored.
        Invoke("AdjustPosition", .1f);
    }


    void AdjustPosition()
    {
        mPage.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Hides the page and pops the selection pushed in activepage, so calls must pair up with it.
    /// </summary>
    public void closepage(GameObject g)
    {
        g.SetActive(false);
        UICamera.PopSelection();
    }
}

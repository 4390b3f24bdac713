/*
 * Drives one course tile in a UI list and its detail page. SetGame fills the tile from a
 * DownloadableGame and works out an ItemStatus from GameManager's install records. Click refreshes
 * the course package from the server, then OpenPage shows the page and getinfopic picks which
 * play, download and progress objects to show. DoDownload hands the install to GameManager, and
 * OnInstall turns its events into progress and final state, while deleting either detaches this
 * layout ID or uninstalls the package and rebuilds the parent UIGameList. SetGame must run first,
 * because nearly every other method reads dlg and the exitBtn and blurining objects it looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIGameListItem : MonoBehaviour
{
    /// <summary>
    /// SetGame chooses the status, and TipInstall and OnInstall change it. On the detail page,
    /// CanPlay shows the play button, NeedContinue offers to install files already present, and any
    /// other value shows the download button.
    /// </summary>
    public enum ItemStatus {
        Unknown, CanPlay, NeedDownload, NeedBuy, NeedUpdate ,NeedContinue,
    }
    public  UILabel textLabel;
    public  UITexture mainTexture;
    public UITexture cornerTexture;
    public  UILabel star;
    public UILabel progressLabel;
    public UIProgressBar percentSprite;
    public GameObject download;
    /// <summary>
    /// The course shown by this item, set only by SetGame. getGameData overwrites its url, version,
    /// md5 and size fields from the server before calling SetGame again.
    /// </summary>
    DownloadableGame dlg;
    public bool isConstant;
    public Texture2D defImage;
    public int row = 1;
    public int xRow;
    public int yColumn;
    public Texture2D paid,downloaded,free;
    public GameObject infopage;
    public GameObject dlbtn;
    public GameObject playbtn;
    public GameObject jindutiao;
    //由于各种原因，类型为4时为特殊类型特训课程与教程
    public UIButton trainbtn;
    public UIButton tutorialbtn;
    public UITexture infopic;
    /// <summary>
    /// The detail-page image URL, copied from guideimageurl in SetGame and used as the cache key in
    /// getinfopic.
    /// </summary>
    string infourl = string.Empty;

    //测试广告画布
    GameObject closeAD;
    /// <summary>
    /// Looked up in SetGame. getinfopic hides it while an ad counts down, and Update shows it again
    /// once the countdown ends.
    /// </summary>
    GameObject exitBtn;
    UILabel adLable;
    UISprite lbBG;
    /// <summary>
    /// Ad countdown in seconds. 0 means idle, a positive value counts down in Update, and once it
    /// drops below zero Update reveals exitBtn and clears isAd on every frame.
    /// </summary>
    float adTime;
    /// <summary>
    /// True while a type-6 countdown runs; it keeps Escape from closing the page in Update.
    /// </summary>
    bool isAd;
    /// <summary>
    /// Shared by every item and keyed by image URL, so the tile image in setImage and the detail
    /// image in getinfopic are fetched only once while their textures stay alive.
    /// </summary>
    static Dictionary<string, WeakReference> iamgeCache = new Dictionary<string, WeakReference>();

   	UITexture blurining ; //毛玻璃背景
   	/// <summary>
   	/// Version read from the installed package's Version.txt. It keeps its earlier value when the
   	/// file is missing, and CheckVersionTrainBtn compares it with the client version.
   	/// </summary>
   	float localVersion;
	string oldMD5;
	/// <summary>
	/// Hash and layout IDs of an earlier install for this layout, found by SetGame when the course
	/// is not installed. OnInstall uninstalls oldMD5 when the download starts and registers oldIDs
	/// under the new hash when the install ends.
	/// </summary>
	List<string> oldIDs;
	public ItemStatus gameStatus;
    /// <summary>
    /// Number of non-empty download parts (package, main, side and tutorial video), 0 to 4.
    /// OnInstall uses it to split the progress bar.
    /// </summary>
    int filenum;

    void setStar(float s)
    {
        // A value of 0 hides the label. Otherwise the fraction is truncated, so 3.7 shows three
        // asterisks.
        star.enabled = s != 0;
        star.text = new string('*', (int)s);
    }

    public void SetGame(DownloadableGame g)
    {
        // A null course turns the tile into a placeholder with the default image and no badge or
        // stars, and leaves dlg and gameStatus unchanged.
        if (g == null)
        {
            cornerTexture.gameObject.SetActive(false);
            mainTexture.mainTexture = defImage;
            textLabel.text = "尚未开放";
            setStar(0);
            return;
        }

        dlg = g;

        // Reset before counting so a repeated SetGame call from getGameData starts fresh. For
        // example, a package url plus a main video gives 2.
        filenum = 0;
        if (g.url.Length > 0)
        {
            filenum++;
        }
        if (g.main_vod.Length > 0)
        {
            filenum++;
        }
        if (g.side_vod.Length > 0)
        {
            filenum++;
        }
        if (g.tutorial_vod.Length > 0)
        {
            filenum++;
        }
        textLabel.text = g.name;
        setStar(g.star);
        infourl = g.guideimageurl;
        // The name and stars appear at once, while the image arrives later through the coroutine.
        StartCoroutine(setImage(g));

        exitBtn = infopic.transform.Find("exit").gameObject;

        // The blurred background is kept only if that child has a UITexture; getinfopic copies the
        // detail image into it.
        if (infopage.transform.Find("GameObject/BluriningTexture").gameObject.GetComponent<UITexture>())
        {
            blurining = infopage.transform.Find("GameObject/BluriningTexture").gameObject.GetComponent<UITexture>();
        }
        // Built from the course hash. If Version.txt is missing, localVersion keeps its value from
        // an earlier call, and that value is still published to Loading.gameLocalVersion.
        string path = Application.persistentDataPath + "/GameInstall/" + dlg.md5 + "/Version.txt";
       if( System.IO.File.Exists(path))
        {
                   localVersion= TxtHelper.ReadVersionTxt(path);    
            


        }
        Loading.gameLocalVersion=localVersion;

        //确定游戏的状态
        bool isInstalling = GameManager.IsInstalling(g);
        bool isInstalled = GameManager.IsInstalled(dlg.md5);
        bool isInGameList = GameManager.IsInTheGameList(dlg.md5, dlg.layoutID);

        cornerTexture.gameObject.SetActive(false);
        // A free course shows the downloaded badge once its layout ID is in mygamelist, and the
        // free badge before that. A paid course shows the paid badge, and type 6 hides any badge
        // set above.
        if (g.free)
        {
            cornerTexture.gameObject.SetActive(true);
			if(GameManager.mygamelist.Contains(g.layoutID))
			{ 
                cornerTexture.mainTexture = downloaded;
			}
			else
			{
				cornerTexture.mainTexture = free;
			}
        }
        else if (g.paid)
        {
            cornerTexture.gameObject.SetActive(true);
            cornerTexture.mainTexture = paid;
        }

        if (g.type == 6)
        {
            cornerTexture.gameObject.SetActive(false);
        }

        if (isInstalling)
        {
            //正在安装中
            DoDownload();
        }
        else
        {
            if (isInstalled && isInGameList)
            {
                gameStatus = ItemStatus.CanPlay;
            }
            else if (!isInstalled)
            {
                gameStatus = ItemStatus.NeedDownload;
                oldMD5 = GameManager.GetOldMD5(dlg.layoutID, out oldIDs);
            }
            else 
            {
                gameStatus = ItemStatus.NeedContinue;
            }

            // Both installed states become NeedUpdate when the installed version differs from the
            // server's, unless the update check is skipped. For example, installed 3 against
            // server 4 gives NeedUpdate.
            if (gameStatus == ItemStatus.CanPlay || gameStatus == ItemStatus.NeedContinue)
            {
                InstalledGame installedGame = GameManager.getInstallGame(g.md5);
                if (BrarezaSetting._skipUpdate == false && installedGame.version != g.version)
                {
                    gameStatus = ItemStatus.NeedUpdate;
                }
            }
        }
    }
  
    private IEnumerator setImage(DownloadableGame g)
    {
         // A cache entry is used only if the reference is alive and its Target is a Texture that
         // passes Unity's overloaded bool test, which also rejects destroyed textures.
         bool needDownload = true;
        WeakReference texRef = null;
		//读取成功的texture将会缓存
		if(iamgeCache.TryGetValue(g.imageUrl,out texRef)&&texRef.IsAlive)
		{
			Texture tex=texRef.Target as Texture;
			if(tex)
			{
				mainTexture.mainTexture =tex;
				needDownload=false;
			}		
		}
		if(needDownload)
		{
		
   	    // The callback hides the download indicator whether or not the load worked, but only a
   	    // success writes the texture to the cache.
   	    NWWW.NAsyncCallback onLoad =( 
            bool success, 
            object data, 
            object extra)=>{
        if (success)
        {
            NWWW nwww = extra as NWWW;
            mainTexture.mainTexture = nwww.texture;
			iamgeCache[g.imageUrl]=new WeakReference(nwww.texture, false);//使用弱引用缓存以提供texture对象在游戏内存紧张时能方便提供释放资源		
        }
		download.SetActive(false);
		};
        download.SetActive(true);
        yield return StartCoroutine(NWWW.LoadFromCacheOrDownload(g.imageUrl, 100, 0, onLoad, this));
		}
    }

    public void Click()
    {
        // The loading status is shown before the network check; the fetch, and through it
        // OpenPage, runs only when the check passes.
        AppStatus.instance.Show("正在加载中");
        if (MyUtility.CheckNetWork())
        {
					GetGameData ();	
        }
    }

    void GetGameData()
    {
        StartCoroutine(getGameData(false));
    }

    IEnumerator getGameData(bool isDel)
    {
        // This watchdog stops every coroutine on this item after 10 seconds, unless the request
        // below brings the course's package first and sets _isRefreshed.
        _isRefreshed = false;
        StartCoroutine(WaitForStop()); 
        // On success the overlay is hidden and an analytics event with code 0 is sent before the
        // payload is checked. A false status or a failed request leaves _isRefreshed false, so the
        // watchdog fires.
        NWWW.NAsyncCallback getGD = delegate(bool success, object data, object extra)
        {
            if (success)
            {
                AppStatus.instance.Hide();
                ActionAnalyses.instance.UploadData(dlg.code, 0, string.Empty);

                Hashtable dictData = data as Hashtable;
                if ((bool)dictData["status"])
                {
                    _isRefreshed = true;
                    Hashtable res = dictData["result"] as Hashtable;
                    Hashtable main_vod = res["main_vod"] as Hashtable;
                    Hashtable side_vod = res["side_vod"] as Hashtable;
                    Hashtable tutorial_vod = res["tutorial_vod"] as Hashtable;
                    // Flattens the nested response into one table so HashTableWrapper can supply
                    // defaults. A missing video section leaves its keys absent, which gives an
                    // empty url and a size of 0.
                    Hashtable hashdata = new Hashtable();
                    hashdata["url"] = (string)res["url"];
                    hashdata["version"] = MyUtility.stringToVersion((string)res["version"]);
                    hashdata["md5"] = (string)res["md5"];
                    hashdata["size"] = res["size"];
                    if (main_vod != null)
                    {
                        hashdata["main_vod"] = (string)main_vod["url"];
                        hashdata["main_vod_size"] = main_vod["size"];
                    }
                    if (side_vod != null)
                    {
                        hashdata["side_vod"] = (string)side_vod["url"];
                        hashdata["side_vod_size"] = side_vod["size"];
                    }
                    if (tutorial_vod != null)
                    {
                        hashdata["tutorial_vod"] = (string)tutorial_vod["url"];
                        hashdata["tutorial_vod_size"] = tutorial_vod["size"];
                        hashdata["tutorial_md5"] = tutorial_vod["md5"];
                    }

                    MyUtility.HashTableWrapper table = new MyUtility.HashTableWrapper(hashdata);
                    dlg.url = table.GetValue<string>("url", string.Empty);
                    dlg.version = table.GetValue<int>("version", 0);
                    dlg.md5 = table.GetValue<string>("md5", string.Empty);
                    dlg.sourceSize = table.GetValue<int>("size", 0);
                    dlg.main_vod = table.GetValue<string>("main_vod", string.Empty);
                    dlg.mainVideoSize = table.GetValue<int>("main_vod_size", 0);
                    dlg.side_vod = table.GetValue<string>("side_vod", string.Empty);
                    dlg.sideVideoSize = table.GetValue<int>("side_vod_size", 0);
                    dlg.tutorial_vod = table.GetValue<string>("tutorial_vod", string.Empty);
                    dlg.tutorialVideoSize = table.GetValue<int>("tutorial_vod_size", 0);
                    // When the response has no md5, the tutorial hash takes its place, which makes
                    // md5 equal tutorialMd5; OnInstall disables the train button in that case.
                    if (string.IsNullOrEmpty(dlg.md5))
                    {
                        dlg.md5 = table.GetValue<string>("tutorial_md5", string.Empty);
                    }
                    dlg.tutorialMd5 = table.GetValue<string>("tutorial_md5", string.Empty);
                    // Re-running SetGame brings filenum, status and badges up to date with the
                    // refreshed data before the page opens or the delete check runs.
                    SetGame(dlg);
                    if(isDel == false)
                    {
                        OpenPage(); 
                    }
                    else
                    {
                        CheckDeleteGame();
                    }
                }

            }
        };

        // Uses the course id, not layoutID or code, together with the current user's token and
        // auth string.
        string url = string.Format("{0}/learners/games/{1}/package?tokens={2}&version=3&auth_string={3}", BrarezaSetting.currApiHost, dlg.id, BrarezaSetting.currUser.token,BrarezaSetting.sParam);
        yield return StartCoroutine (NWWW.doWebAsyncAccess (url, getGD, null, this));
    }
    bool _isRefreshed=false;
    /// <summary>
    /// StopAllCoroutines ends every coroutine started on this component, including image loads. The
    /// retry button calls Click again, and the other button quits the app.
    /// </summary>
    IEnumerator WaitForStop()
    {
        yield return new WaitForSeconds(10);
        if (_isRefreshed==false)
        {
            StopAllCoroutines();
            AppStatus.instance.Hide();
            MessageBox.instance.ShowOkCancel("网络连接不稳定\n请重新连接网络后重试", "重试", "退出应用", Click,Application.Quit);

        }
    }

    private void OpenPage()
    {
        // An empty code returns without opening anything; the overlay was already hidden by the
        // fetch callback.
        if(dlg.code == string.Empty)
        {
            return;
        }
        // A type-6 course with a tutorial video plays it through ADmoviectrl instead of opening
        // the page.
        if (dlg.type==6 && dlg.tutorial_vod.Length>0)
        {
            ADmoviectrl.instance.Playmovie(dlg.tutorial_vod);
        }
        else
        {
            // This push must be matched by the PopSelection in close. It is also what lets
            // Update's IsCurrentDialog check recognise this page.
            UICamera.PushSelection(infopage);
            infopage.SetActive(true);
            StartCoroutine(getinfopic());
        }
    }

    public void close()
    {
        UICamera.PopSelection();
        infopage.SetActive(false);
    }

    void Update()
    {
        // Escape closes the page only while it is the current dialog and no ad countdown is
        // running.
        if (Input.GetKeyDown(KeyCode.Escape) && UICamera.IsCurrentDialog(infopage) && isAd == false)
        {
            close();
        }

        // Starting from 9, the label reads 8 after the first frame because the cast truncates, and
        // 0 during the last second. The first frame below zero shrinks the background and reveals
        // exitBtn, and that branch repeats while adTime stays negative.
        if (adTime > 0)
        {
            adTime -= Time.deltaTime;
            lbBG.width = 200;
            if (adLable)
            {
                adLable.text = string.Format("剩{0}秒关闭", (int)adTime);
            }
        }
        else if (adTime < 0)
        {
            lbBG.width = 54;
            if (adLable)
            {
                adLable.text = string.Empty;
            }
            exitBtn.SetActive(true);
            isAd = false;
        }
    }
    IEnumerator getinfopic()
    {
        // A cache hit sets the buttons at once, and a miss sets them in the download callback. On
        // both paths, type 6 shows the ad overlay instead of the buttons.
        bool needDownload = true;
        WeakReference texRef = null;
		//读取成功的texture将会缓存
		if(iamgeCache.TryGetValue(infourl,out texRef)&&texRef.IsAlive)
		{
			Texture tex=texRef.Target as Texture;
			if(tex)
			{
				infopic.mainTexture =tex;
				blurining.mainTexture =infopic.mainTexture;
				needDownload=false;
			}		
		}
		if(needDownload)
		{       
        dlbtn.GetComponent<BoxCollider>().enabled = true;
        NWWW.NAsyncCallback onLoad =( 
            bool success, 
            object data, 
            object extra)=>{
        if (success)
        {
            NWWW nwww = extra as NWWW;
            infopic.mainTexture = nwww.texture;
			blurining.mainTexture =infopic.mainTexture;
			iamgeCache[infourl]=new WeakReference(nwww.texture, false);//使用弱引用缓存以提供texture对象在游戏内存紧张时能方便提供释放资源
            
            infopic.gameObject.SetActive(true);
			blurining.gameObject.SetActive(true);
            // Sizes are in bytes. For example, 1,048,576 + 524,288 = 1,572,864, which gives 1.5
            // after two divisions by 1024 and rounding to one decimal.
            float cursize = dlg.sourceSize + dlg.mainVideoSize + dlg.sideVideoSize + dlg.tutorialVideoSize;
            float mbsize = (cursize/1024)/1024;
            mbsize = (float)Math.Round(mbsize, 1);
            dlbtn.GetComponentInChildren<UILabel>().text = string.Format("下载课程({0}M)", mbsize);
            // Every page open sets onClick again, so an earlier TipInstall handler is replaced by
            // the download prompt unless the NeedContinue branch below sets it back.
            UIEventListener.Get(dlbtn).onClick = dodownload;

            if (dlg.type == 6)
            {
                isAd = true;
                closeAD = infopic.transform.Find("CloseAD").gameObject;
                adLable = closeAD.transform.Find("Label").gameObject.GetComponent<UILabel>();
                lbBG = closeAD.transform.Find("lbBG").gameObject.GetComponent<UISprite>();

                // Nine seconds pass before Update reveals exitBtn. Play, download and progress
                // stay hidden for ad courses.
                adTime = 9;

                closeAD.SetActive(true);
                exitBtn.SetActive(false);
                playbtn.SetActive(false);
                dlbtn.SetActive(false);
                jindutiao.SetActive(false);

            }
            else
            {
                // An active progress bar means a download is running for this item, so the buttons
                // are left as DoDownload and OnInstall set them.
                if (jindutiao.activeInHierarchy == true)
                {

                }
                else if (gameStatus == ItemStatus.NeedContinue)
                {
                    if (dlg.type == 4)
                    {
                        // The tutorial button needs a tutorial or main video, and the train button
                        // needs the main video.
                        tutorialbtn.isEnabled = dlg.tutorial_vod.Length>0 || dlg.main_vod.Length>0;
                        trainbtn.isEnabled = dlg.main_vod.Length>0;
                    }
                    dlbtn.SetActive(true);
                    jindutiao.SetActive(false);
                    dlbtn.GetComponentInChildren<UILabel>().text = "课程已下载好，点击安装";
                    UIEventListener.Get(dlbtn).onClick = TipInstall;
                }
                else if (gameStatus == ItemStatus.CanPlay)
                {
                    if (dlg.type == 4)
                    {
                        tutorialbtn.isEnabled = dlg.tutorial_vod.Length > 0 || dlg.main_vod.Length > 0;
                        trainbtn.isEnabled = dlg.main_vod.Length > 0;
						if(GameConfig.enableKeboard)
						{
							tutorialbtn.GetComponent<UIKeyNavigation>().startsSelected = true;
						}
                    }
                    playbtn.SetActive(true);
                    dlbtn.SetActive(false);
                    jindutiao.SetActive(false);
                }
                else
                {
                    playbtn.SetActive(false);
                    dlbtn.SetActive(true);
                    jindutiao.SetActive(false);
                }
            }
        }
        else
        {
            // On failure, closing the page pops the selection pushed in OpenPage, and the retry
            // runs Click from the start.
            close();
            MessageBox.instance.ShowOkCancel("网络超时",
                                             "刷新", "取消", this.Click,
                                             null);
        }
        // Runs in both outcomes and undoes the Show just below.
        AppStatus.instance.Hide();
        };
        AppStatus.instance.Show("读取课程信息");
        yield return StartCoroutine(NWWW.LoadFromCacheOrDownload(infourl, 123, 0, onLoad, this));
		}
        else{
			

			
           // Cache-hit path: the same status rules as the callback above, plus keyboard focus on
           // the download button.
           infopic.gameObject.SetActive(true);
			blurining.gameObject.SetActive(true);
			dlbtn.GetComponent<BoxCollider>().enabled = true;
		   
			if (dlg.type == 6)
                {
              	isAd = true;
                closeAD = infopic.transform.Find("CloseAD").gameObject;
                adLable = closeAD.transform.Find("Label").gameObject.GetComponent<UILabel>();
                lbBG = closeAD.transform.Find("lbBG").gameObject.GetComponent<UISprite>();

                adTime = 9;

                closeAD.SetActive(true);
                exitBtn.SetActive(false);
                playbtn.SetActive(false);
                dlbtn.SetActive(false);
                jindutiao.SetActive(false);

            }
                else
                {
                    if (jindutiao.activeInHierarchy == true)
                    {
                    }
                    else if (gameStatus == ItemStatus.NeedContinue)
                    {
                        if (dlg.type == 4)
                        {
                          tutorialbtn.isEnabled = dlg.tutorial_vod.Length > 0 || dlg.main_vod.Length > 0;
                          trainbtn.isEnabled = dlg.main_vod.Length > 0;
                        }

                        dlbtn.SetActive(true);
                        playbtn.SetActive(false);
                        jindutiao.SetActive(false);
                        dlbtn.GetComponentInChildren<UILabel>().text = "课程已下载好，点击安装";
                        dlbtn.GetComponent<UIKeyNavigation>().startsSelected = true;
                        dlbtn.GetComponent<UIKeyNavigation>().enabled = true;
                        UIEventListener.Get(dlbtn).onClick = TipInstall;
                    }
                    else if (gameStatus == ItemStatus.CanPlay)
                    {
                        if (dlg.type == 4)
                        {
                            tutorialbtn.isEnabled = dlg.tutorial_vod.Length > 0 || dlg.main_vod.Length > 0;
                            trainbtn.isEnabled = dlg.main_vod.Length > 0;
                            if(GameConfig.enableKeboard)
                            {
                                tutorialbtn.GetComponent<UIKeyNavigation>().startsSelected = true;
                            }
                        }

                        playbtn.SetActive(true);
                        dlbtn.SetActive(false);
                        jindutiao.SetActive(false);
                    }
                    else
                    {
                        playbtn.SetActive(false);
                        dlbtn.SetActive(true);
                        jindutiao.SetActive(false);
                        // On this path the size label is written only here, since the NeedContinue
                        // branch replaces the text and CanPlay hides the button.
                        float cursize = dlg.sourceSize + dlg.mainVideoSize + dlg.sideVideoSize + dlg.tutorialVideoSize;
                        float mbsize = (cursize / 1024) / 1024;
                        mbsize = (float)Math.Round(mbsize, 1);
                        dlbtn.GetComponentInChildren<UILabel>().text = string.Format("下载课程({0}M)", mbsize);
                        dlbtn.GetComponent<UIKeyNavigation>().startsSelected = true;
                        dlbtn.GetComponent<UIKeyNavigation>().enabled = true;
                        UIEventListener.Get(dlbtn).onClick = dodownload;
                       
                        
                    }
                }
			
		   }
		// Runs after the image coroutine completes, or right away on a cache hit, so trainbtn's
		// handler matches the current localVersion.
		CheckVersionTrainBtn();

    }

    void CheckVersionTrainBtn()
    {
        // A package newer than the running client sends the train button to the client-update
        // prompt. For example, localVersion 5 against CurrentVesion 4 prompts, while 4 against 4
        // starts training.
        if (localVersion > BrarezaSetting.CurrentVesion)
        {
            UIEventListener.Get(trainbtn.gameObject).onClick = TipUpdateClient;
        }
        else
            UIEventListener.Get(trainbtn.gameObject).onClick = Dotrain;
    }

    public void dodownload(GameObject go)
    {
       // Confirming calls DoDownload; declining does nothing.
       MessageBox.instance.ShowOkCancel(
                    "是否要下载并安装此更新",
                     "是", "否", DoDownload,
                     null);
    }

    public void TipInstall(GameObject go)
    {
        // Sends the same analytics code 3 as a finished install. No download happens here: the
        // files already on disk are registered under this layout ID, and the course joins
        // mygamelist and the "我的课程" list.
        ActionAnalyses.instance.UploadData(dlg.code, 3, string.Empty);
        gameStatus = ItemStatus.CanPlay;
        SaveToInstallGames(dlg.md5,dlg.layoutID);
        dlbtn.SetActive(false);
        playbtn.SetActive(true);
		if(GameConfig.enableKeboard)
        {
            tutorialbtn.GetComponent<UIKeyNavigation>().startsSelected = true;
        }
        GameManager.mygamelist.Add(dlg.layoutID);
        GameManager.gamelist["我的课程"].Add(dlg);
    }

    private void SaveToInstallGames(string md5,string layOutID)
    {
        // Callers use this only for hashes that are installed. The layout ID is appended to that
        // record's ID list, written back, and GameManager.Save is called.
        InstalledGame installGame = GameManager.getInstallGame(md5); 
        ArrayList ids = installGame.gameID;
        ids.Add(layOutID);
        installGame.gameID = ids;
        GameManager.installGames[md5] = installGame;
        GameManager.Save();
    }

    void TipUpdateClient(GameObject go)
    {
        MessageBox.instance.ShowOkCancel(
						"运行本游戏需要客户端新版本\n是否下载新版客户端",
                        "好的", "暂时不下载", DoUpdateClient,
						null);
    }
    void DoUpdateClient()
    {
        UpdateClient.Instance.DownloadNewVersion();
    }
    /// <summary>
    /// SetGame calls this when GameManager already has the course installing, and UpdateInstall
    /// then reattaches OnInstall. Otherwise a new install starts with the bar at zero.
    /// </summary>
    void DoDownload()
    {
        dlbtn.SetActive(false);
        jindutiao.SetActive(true);
        bool isInstalling = GameManager.IsInstalling(dlg);
        if (isInstalling)
        {
            progressLabel.text = "下载中 ";
            GameManager.UpdateInstall(dlg, OnInstall);
        }
        else
        {
            progressLabel.text = "其他课程正在安装中 ";
            percentSprite.value = 0;
            GameManager.InstallGame(dlg, OnInstall);
        }
    }

    public void DoPlay()
    {
        // The mode is a static value read after the scene loads; Dotrain sets Train instead of
        // Tutorial.
        GameMode.gameMode = GameMode.GameModeType.Tutorial;
        LoadNext();
    }

    public void Dotrain(GameObject go)
    {
        GameMode.gameMode = GameMode.GameModeType.Train;
        LoadNext();
    }

    private void LoadNext()
    {
        // The Loading statics must be set before LoadLevel, because the loaded scene reads the
        // layout ID, version, hash and code from them.
        RecordLastGame();
        Loading.loadGameCode = dlg.layoutID;
        Loading.nextLevelversion = dlg.version;
        Loading.gameMD5 = dlg.md5;
        Loading.myGameCode = dlg.code;

        string nextLevel = dlg.id;

        // Type 4 and type 3 use fixed scenes; any other type loads a scene named by the course id.
        if (dlg.type == 4)
        {
            Loading.LoadLevel("Game");
        }
        else if (dlg.type == 3)
        {
            Loading.LoadLevel("Exercise");
        }
        else
        {
            Loading.LoadLevel(nextLevel);
        }
    }

    void RecordLastGame()
    {
        if(dlg.type==6)
        {
            return;
        }
        // Moves this layout ID to the front and keeps at most 8 entries, skipping empty ones. For
        // example, "a;b;c" with b gives "b;a;c". An empty stored string splits to one empty entry,
        // which is dropped, leaving just the ID.
        string[] sl = PlayerPrefs.GetString("lastgames", string.Empty).Split(new char[]{';'});
        ArrayList tempList = new ArrayList(sl);
        tempList.Remove(dlg.layoutID);
        tempList.Insert(0, dlg.layoutID);
        string str = tempList[0].ToString();
        if (tempList.Count > 1)
        {
            for (int i = 1; i < Mathf.Min(tempList.Count, 8); i++)
            {
                if(tempList[i].ToString().Length > 0)
                {
                    str += ";" + tempList[i].ToString();
                }
            }
        }
        PlayerPrefs.SetString("lastgames", str);
    }

    void OnInstall(GameManager.InstallEvent evt, object param)
    {
        // !this is Unity's destroyed-object test. Events for a destroyed or inactive tile are
        // dropped.
        if (!this || !isActiveAndEnabled)
        {
            return;
        }
        if (evt == GameManager.InstallEvent.WaitInQueue)
        {
            progressLabel.text = "其他课程正在下载,请等待";
            percentSprite.value = 0;
        }
        if (evt == GameManager.InstallEvent.StartDownload)
        {

            progressLabel.text = "下载中";
            // Clearing oldMD5 makes the old package be uninstalled only once, even if
            // StartDownload arrives again.
            if (!string.IsNullOrEmpty(oldMD5))
            {
                StartCoroutine(GameManager.doUninstallOneGame(this, oldMD5, null));
                oldMD5 = null;
            }
        }
        else if (evt == GameManager.InstallEvent.Download)
        {
            NWWW nwww = param as NWWW;
            float v = nwww.dataSize > 0 ? ((float)nwww.downloadedSize / nwww.dataSize) : 0;   
            percentSprite.value = v/filenum;               
            progressLabel.text = "下载中";
        }
        else if (evt == GameManager.InstallEvent.Download1)
        {
            NWWW nwww = param as NWWW;
            float v = nwww.dataSize > 0 ? ((float)nwww.downloadedSize / nwww.dataSize) : 0;
            percentSprite.value = (v + 1) / filenum;
            progressLabel.text = "下载中";
        }
        else if (evt == GameManager.InstallEvent.Download2)
        {
            NWWW nwww = param as NWWW;
            float v = nwww.dataSize > 0 ? ((float)nwww.downloadedSize / nwww.dataSize) : 0;
            percentSprite.value = (v + 2) / filenum;
            progressLabel.text = "下载中";
        }
        else if (evt == GameManager.InstallEvent.Download3)
        {
            NWWW nwww = param as NWWW;
            float v = nwww.dataSize > 0 ? ((float)nwww.downloadedSize / nwww.dataSize) : 0;
            percentSprite.value = (v + filenum-1) / filenum;
            progressLabel.text = "下载中";
        }
        else if (evt == GameManager.InstallEvent.EndInstall)
        {
            ActionAnalyses.instance.UploadData(dlg.code, 3, string.Empty);
            progressLabel.text = "安装成功 ";
            gameStatus = ItemStatus.CanPlay;
            jindutiao.SetActive(false);
            playbtn.SetActive(true);
            // The version is read again because the new package's Version.txt now exists, so
            // CheckVersionTrainBtn compares against the installed version.
            string path = Application.persistentDataPath + "/GameInstall/" + dlg.md5 + "/Version.txt";
            if (System.IO.File.Exists(path))
            {
                    localVersion = TxtHelper.ReadVersionTxt(path);



            }
            Loading.gameLocalVersion = localVersion;
            CheckVersionTrainBtn();
                // Disabled when the package hash equals the tutorial hash, which is the case
                // getGameData produces for responses without their own md5.
                trainbtn.isEnabled = dlg.md5 != dlg.tutorialMd5;
            if(!GameManager.mygamelist.Contains(dlg.layoutID))
            {
                GameManager.mygamelist.Add(dlg.layoutID);
                GameManager.gamelist["我的课程"].Add(dlg);
            }
            // Layout IDs that pointed at the replaced package are registered under the new hash,
            // so deleting one later detaches it instead of uninstalling.
            if (oldIDs != null && oldIDs.Count >0)
            {
                foreach (string layoutID in oldIDs)
                {
                    if (layoutID != dlg.layoutID)
                    {
                        SaveToInstallGames(dlg.md5, layoutID);
                    }
                }
            }
            CheckVersionTrainBtn();
        }
        else if (evt == GameManager.InstallEvent.DownloadFail || evt ==GameManager.InstallEvent.InstallFail)
        {
            // Failure resets the tile so the user can retry. NeedUpdate makes the detail page show
            // the download button, and the tile's own button is re-enabled.
            endInstall();
            jindutiao.SetActive(false);
            dlbtn.SetActive(true);
			gameStatus = ItemStatus.NeedUpdate;//设为可更新状态
			UIButton btn = GetComponent<UIButton>();
			btn.isEnabled = true;
        }
    }
    void endInstall()
    {
        download.SetActive(false);
    }

    public void DeleteGame()
    {
         MessageBox.instance.ShowOkCancel(
						"确实要删除此课程吗？",
                         "确定", "取消", delelteGame,
                         null);
    }

    private void delelteGame()
    {
        // Without both hashes the package is fetched first, and getGameData(true) then calls
        // CheckDeleteGame, under the same 10-second watchdog as Click.
        if (string.IsNullOrEmpty(dlg.md5)
            || string.IsNullOrEmpty(dlg.tutorialMd5))
        {
            StartCoroutine(getGameData(true));
        }
        else
        {
            CheckDeleteGame();
        }
    }

    private void CheckDeleteGame()
    {
        // When more than one layout ID shares this hash, only this ID is detached and the files
        // stay; otherwise the whole package is uninstalled.
        if (GameManager.GetGameIdListNumber(dlg.md5) > 1)
        {
            InstalledGame installGame = GameManager.installGames[dlg.md5];
            ArrayList ids = installGame.gameID;
            int leng = ids.Count;
            for (int i = 0; i < leng; i++)
            {
                if (dlg.layoutID == (string)ids[i])
                {
                    ids.Remove(dlg.layoutID);
                    break;
                }
            }
            installGame.gameID = ids;
            GameManager.installGames[dlg.md5] = installGame;
            GameManager.mygamelist.Remove(dlg.layoutID);
            RefereshMyLesson();           
        }
        else
        {
            // An earlier install hash found by SetGame takes priority over the current one.
            string md5 = string.IsNullOrEmpty(oldMD5) ? dlg.md5 : oldMD5;
            GameManager.UninstallGame(md5);
            GameManager.mygamelist.Remove(dlg.layoutID);
            
            StartCoroutine(doDeleteGame());
        }
    }
    
    IEnumerator doDeleteGame()
    {
        AppStatus.instance.Show("正在删除课程中");
                    Action<string> onShow = (obj) =>
            {
                // i-- and len-- keep the scan on the element that slides into slot i after
                // RemoveAt. For example, removing index 1 of 3 re-checks index 1 with len 2.
                // Entries are matched by code here.
                for (int i = 0, len = GameManager.gamelist["我的课程"].Count; i < len; i++)
                {
                    if (GameManager.gamelist["我的课程"][i].code.Equals(dlg.code))
                    {
                        GameManager.gamelist["我的课程"].RemoveAt(i);
                        i--;
                        len--;
                    }
                }
                AppStatus.instance.Hide();
                // The object three parents up must hold the UIGameList. The whole list is rebuilt
                // from GameManager rather than removing a single tile.
                UIGameList uiGameList = transform.parent.parent.parent.GetComponent<UIGameList>();
                uiGameList.Clear();
                List<DownloadableGame> list = GameManager.GetGameListWithTag("我的课程");
                foreach (DownloadableGame game in list)
                {
                    uiGameList.Add(game,false);
                }
                // The header count comes from the rebuilt items, so it matches what is shown.
                uiGameList.transform.parent.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = string.Format("删除课程({0})", uiGameList.items.Count);

                uiGameList.root.repositionNow = true;
                uiGameList.root.transform.localPosition = Vector3.zero;
                uiGameList.GetComponent<UIScrollView>().ResetPosition();

                uiGameList.uianchor.enabled = true;
                if (uiGameList.root.GetComponentsInChildren<UIGameListItem>().Length > 0)
                { 
					if(GameConfig.enableKeboard)
					{
                    	uiGameList.root.GetComponentsInChildren<UIGameListItem>()[0].GetComponent<UIKeyNavigation>().startsSelected = true;
					}
                }
                uiGameList.SetupLessonButtonKey(null,false);
                GameManager.Save();
                    };
        yield return StartCoroutine(GameManager.DoUnintall(this,onShow));
    }

    private void RefereshMyLesson()
    {
        // Same removal pattern as in doDeleteGame, but matched by layoutID, because other layouts
        // sharing the package stay listed.
        for (int i = 0, len = GameManager.gamelist["我的课程"].Count; i < len; i++)
        {
            if (GameManager.gamelist["我的课程"][i].layoutID.Equals(dlg.layoutID))
            {
                GameManager.gamelist["我的课程"].RemoveAt(i);
                i--;
                len--;
            }
        }
        UIGameList uiGameList = transform.parent.parent.parent.GetComponent<UIGameList>();
        uiGameList.Clear();
        List<DownloadableGame> list = GameManager.GetGameListWithTag("我的课程");
        foreach (DownloadableGame game in list)
        {
            uiGameList.Add(game,false);
        }
        uiGameList.transform.parent.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = string.Format("我的课程({0})", uiGameList.items.Count);
        uiGameList.root.repositionNow = true;
        uiGameList.root.transform.localPosition = Vector3.zero;
        uiGameList.GetComponent<UIScrollView>().ResetPosition();
        uiGameList.uianchor.enabled = true;
        GameManager.Save();
    }

	public void OnHover()
	{

         // In keyboard mode, a focused tile near the bottom or top scrolls the list by 460 units.
         // For example, y at -0.5 gives -(−0.5 − 1.18) = 1.68 > 1.6, which scrolls up. After that
         // the view is clamped to its bounds.
         UIScrollView scrollView = transform.parent.parent.parent.GetComponent<UIScrollView>();
        if (transform.parent.parent.parent.GetComponent<UIScrollView>() && GameConfig.enableKeboard)
        {
            float y = transform.position.y - 0.38f - 0.8f;
           
          
            if (-y > 1.6f)
            {
                scrollView.MoveRelative(new Vector3(0f, 460, 0f));
            }
            else if (transform.position.y > 1f)
            {
                scrollView.MoveRelative(new Vector3(0f, -460, 0f));
            }
        }
            if (scrollView)
            {
                scrollView.RestrictWithinBounds(true);
            }
        
	}
	
}

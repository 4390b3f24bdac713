/*
 * Runs as a flow step. On entry it shows the lobby UI and starts a chain of sequential coroutines
 * that fetch the profile, owned courses, images, statistics and the tag catalogue from the API
 * host. A 15-second watchdog stops the chain and offers a retry if the chain has not set
 * _isRefreshed by then. loadTag clears GameManager.gamelist and seeds "我的课程"; tagDataConverter
 * then fills it by tag name, setupTagList turns the tags into buttons, and setupGameList fills
 * either the course grid or the personal panel for a tag. Network callbacks write into
 * BrarezaSetting.currUser and update lobbyUI directly, and Update handles first-key focus and
 * Escape-to-exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Lobby flow step: loads user data and course catalogue, builds tag and course lists, and handles
/// key navigation and exit.
/// </summary>
public class Lobby : LogicalFlowAction
{
    /// <summary>
    /// landScapeUI is the assigned layout, while lobbyUI is the reference every method actually
    /// reads. OnEnter copies one into the other, so lobbyUI is unset until the step is entered.
    /// </summary>
    public LobbyUI landScapeUI;

    public LobbyUI lobbyUI;

    /// <summary>
    /// Completion flag shared by DoRefreshTask and WaitForStop. It is false for the whole refresh
    /// and becomes true only after the last request of the chain returns.
    /// </summary>
    private bool _isRefreshed;

    private UIGameList currGammeList;

    /// <summary>
    /// Callback type for RefreshVipData. It is invoked once after user data and both images have
    /// been reloaded.
    /// </summary>
    public delegate void DelSetVipData();

    /// <summary>
    /// Scene slots for recently played courses. setlastgames fills them in order, so slot i shows
    /// the i-th stored code.
    /// </summary>
    public GameObject[] lastgames;

    /// <summary>
    /// lobbyUI must be assigned and activated before the refresh starts, because the refresh
    /// coroutines write straight into its labels and textures.
    /// </summary>
    public override void OnEnter()
    {
        Debug.Log("lobby entry");
        lobbyUI = landScapeUI;
        lobbyUI.gameObject.SetActive(true);
        base.OnEnter();
        this.RefershTask();

    }

    public override void OnExit()
    {
        // Unity null check skips teardown when the object is already destroyed.
        if (this)
        {
            lobbyUI.gameObject.SetActive(false);
            base.OnExit();
        }
    }

    private void Update()
    {
        // Polled every frame; nothing happens unless some key went down this frame.
        if (Input.anyKeyDown)
        {
            // The first key press with nothing focused only moves focus to a tag, so controller or
            // remote users always get a selection before navigating.
            if (UICamera.selectedObject == null)
            {
                if (lobbyUI.tagList.activeItem)
                {
                    // Prefers the currently active tag and falls back to the first tag; with no
                    // tags at all, focus stays empty.
                    UICamera.selectedObject = lobbyUI.tagList.activeItem.gameObject;
                }
                else if (lobbyUI.tagList.items.Count > 0)
                {
                    UICamera.selectedObject = lobbyUI.tagList.items[0].gameObject;
                }
            }
            else if (Input.GetKeyDown(KeyCode.Escape) && UICamera.IsCurrentDialog(null))
            {
                // Exit prompt is delayed slightly, letting the current key event finish before the
                // dialog opens.
                Invoke("GoExit", 0.1f);
            }
        }
    }

    /// <summary>
    /// Also used as the retry action of the watchdog dialog, so each call restarts the whole
    /// DoRefreshTask chain, including a fresh watchdog.
    /// </summary>
    private void RefershTask()
    {
        AppStatus.instance.Show("正在获取用户数据");
        StartCoroutine(DoRefreshTask());
    }

    IEnumerator DoRefreshTask()
    {
        // Reset before the watchdog starts, so a previous successful refresh cannot hide a stalled
        // retry.
        _isRefreshed = false;
        // Watchdog: if refresh hasn't finished within 15 seconds it stops every coroutine on this
        // object and offers retry or quit.
        StartCoroutine(WaitForStop());
        // Full reload only for a new user or after a purchase; otherwise cached profile data is
        // reused and only statistics are refetched.
        if (BrarezaSetting.currUser.newuser || GameManager.hasbuygame)
        {
            Debug.Log("main first loading");
            GameManager.hasbuygame = false;
            // Each step waits for the previous one. User data comes first, so headImageURL and
            // bannerurl are already loaded when the image coroutines read them.
            yield return StartCoroutine(getUserData());
            yield return StartCoroutine(loadHeadImage());
            yield return StartCoroutine(loadBannerImage());
            yield return StartCoroutine(DogetUserStatistics());

            AppStatus.instance.Show("正在获取游戏列表");
            // loadTag rebuilds GameManager.gamelist, and setupTagList below reads the tags it
            // produced.
            yield return StartCoroutine(loadTag());
        }
        else
        {
            // Cached path: the nickname, head image and banner come from data already held in
            // currUser, and statistics is the only request made.
            lobbyUI.nickname.text = BrarezaSetting.currUser.data.nickname;
            if (BrarezaSetting.currUser.data.headImage != null)
            {
                lobbyUI.icon.mainTexture = BrarezaSetting.currUser.data.headImage;

            }
            lobbyUI.banner.mainTexture = BrarezaSetting.currUser.data.bannerImage;
            lobbyUI.banner.fixedAspect = true;
            yield return StartCoroutine(DogetUserStatistics());
            if (BrarezaSetting.currUser.data.vip > 0)
                lobbyUI.vipImg.gameObject.SetActive(true);

        }
        // Runs in both branches, so the tag list is rebuilt from whatever catalogue is currently
        // held.
        setupTagList();

        // Index 1 is the default focus and tab, skipping the first tag.
        if (lobbyUI.tagList.items.Count > 1)
        {
            // The same tag becomes the up target of the course list helper and the down target of
            // the head icon, so key navigation from either lands on it.
            GameObject tagItem = lobbyUI.tagList.items[1].gameObject;
            lobbyUI.gameListHelper.onUp = tagItem;
            lobbyUI.icon.GetComponent<UIKeyNavigation>().onDown = tagItem;
            UICamera.selectedObject = tagItem;
        }
        // The system notice is shown once, on a new user's first refresh, and the flag is cleared
        // before fetching so it won't repeat.
        if (BrarezaSetting.currUser.newuser)
        {
            BrarezaSetting.currUser.newuser = false;
            yield return StartCoroutine(getMeassage());
        }
        // Fetches the latest three play records (limit=3) into currUser.gameRecords; this runs on
        // both the full and the cached path.
        yield return StartCoroutine(getGameResult());
        
        // Must be set before the 15-second watchdog fires, or the watchdog will abort and show the
        // network dialog.
        _isRefreshed = true;
        AppStatus.instance.Hide();
    }

    IEnumerator WaitForStop()
    {
        // Waits 15 seconds of scaled game time; the check below runs once and does not repeat.
        yield return new WaitForSeconds(15);
        if (!_isRefreshed)
        {
            // StopAllCoroutines ends every coroutine started from this object. That includes the
            // refresh chain, its pending requests and any RefreshVipData or statistics refresh
            // running at the same time.
            this.StopAllCoroutines();
            AppStatus.instance.Hide();
            MessageBox.instance.ShowOkCancel("网络连接不稳定\n请重新连接网络后重试", "重试", "退出应用", RefershTask, Application.Quit);
        }

    }

    /// <summary>
    /// Reloads the profile, owned course list and both images, without statistics or the catalogue,
    /// then calls del.
    /// </summary>
    public void RefreshVipData(DelSetVipData del)
    {
        StartCoroutine(DorefreshVipData(del));
    }
    IEnumerator DorefreshVipData(DelSetVipData del)
    {
        AppStatus.instance.Show("正在获取用户数据");
        yield return StartCoroutine(getUserData());
        yield return StartCoroutine(loadHeadImage());
        yield return StartCoroutine(loadBannerImage());
        AppStatus.instance.Hide();
        // Callback runs after all three loads finish, even if some requests failed.
        del();
    }

    /// <summary>
    /// Callback stores the downloaded texture in the user data and shows it. A failed request or a
    /// missing texture leaves the previous image in place; with an empty URL the coroutine just
    /// waits one frame.
    /// </summary>
    IEnumerator loadHeadImage()
    {
        NWWW.NAsyncCallback onLoadImage = delegate (bool success, object data, object extra)
        {
            if (success)
            {
                var www = extra as NWWW;
                if (www != null)
                {
                    if (www.texture)
                    {
                        BrarezaSetting.currUser.data.headImage = www.texture as Texture2D;
                        lobbyUI.icon.mainTexture = BrarezaSetting.currUser.data.headImage;
                    }
                }
            }
        };

        // Read after getUserData has run on the full path, so it uses the freshly loaded URL.
        var url = BrarezaSetting.currUser.data.headImageURL;
        if (!string.IsNullOrEmpty(url))
        {
            yield return StartCoroutine(NWWW.doWebAsyncAccess(url, onLoadImage, null, this));
        }
        else yield return null;
    }

    /// <summary>
    /// Same pattern as loadHeadImage, except that an empty URL ends the coroutine at once without
    /// waiting a frame.
    /// </summary>
    IEnumerator loadBannerImage()
    {
        NWWW.NAsyncCallback onLoadImage = delegate (bool success, object data, object extra)
        {
            if (success)
            {
                var www = extra as NWWW;
                if (www != null)
                {
                    if (www.texture)
                    {
                        BrarezaSetting.currUser.data.bannerImage = www.texture as Texture2D;
                        lobbyUI.banner.mainTexture = BrarezaSetting.currUser.data.bannerImage;
                        lobbyUI.banner.fixedAspect = true;
                    }
                }
            }
        };

        var url = BrarezaSetting.currUser.data.bannerurl;
        if (!string.IsNullOrEmpty(url))
        {
            yield return StartCoroutine(NWWW.doWebAsyncAccess(url, onLoadImage, null, this));
        }
    }
    /// <summary>
    /// Two requests run in sequence: the profile, then the owned course list. Each callback checks
    /// its own success, so a failure in one does not prevent the other from updating currUser.
    /// </summary>
    IEnumerator getUserData()
    {
        NWWW.NAsyncCallback getUserData = delegate (bool success, object data, object extra)
        {
            if (success)
            {
                Hashtable userData = data as Hashtable;
                // Response status is cast directly; a missing "status" key would throw inside the
                // callback.
                if ((bool)userData["status"])
                {
                    // The whole data object is replaced by the converted response, not merged
                    // field by field.
                    BrarezaSetting.currUser.data = UserData.Convert(userData);
                    BrarezaSetting.instance._currUser = BrarezaSetting.currUser;
                    lobbyUI.nickname.text = BrarezaSetting.currUser.data.nickname;
                    if (BrarezaSetting.currUser.data.vip > 0)
                        lobbyUI.vipImg.gameObject.SetActive(true);
                    // Nickname is stored per local user slot, keyed "nickName" plus the slot
                    // number, e.g. "nickName0".
                    int userNumber = PlayerPrefs.GetInt("userNumber", 0);
                    PlayerPrefs.SetString("nickName" + userNumber, BrarezaSetting.currUser.data.nickname);
                }
            }
        };
        // Every API call here uses the same query shape: the host, the user token, version=3 and
        // auth_string taken from BrarezaSetting.sParam.
        string url = string.Format("{0}/learners/info?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);

        yield return StartCoroutine(NWWW.doWebAsyncAccess(url, getUserData, null, this));

        NWWW.NAsyncCallback getUserGamesData = delegate (bool success, object data, object extra)
        {
            if (success)
            {
                Hashtable userData = data as Hashtable;
                if ((bool)userData["status"])
                {
                    Hashtable detail = userData["detail"] as Hashtable;
                    ArrayList games = detail["games"] as ArrayList;
                    // Owned list is replaced, not merged, so courses dropped by the server
                    // disappear on refresh.
                    BrarezaSetting.currUser.userGames.Clear();
                    // The foreach casts each element to Hashtable, so an element of any other type
                    // throws InvalidCastException inside the callback.
                    foreach (Hashtable game in games)
                    {
                        var code = game["code"] as string;
                        BrarezaSetting.currUser.userGames.Add(code);
                    }
                }
            }
        };

        url = string.Format("{0}/learners/games?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);
        yield return StartCoroutine(NWWW.doWebAsyncAccess(url, getUserGamesData, null, this));
    }

    /// <summary>
    /// Public entry that re-fetches only the statistics and redraws the user dialog.
    /// </summary>
    public void RefreshStatics()
    {
        StartCoroutine(DogetUserStatistics());
    }
    IEnumerator DogetUserStatistics()
    {
        NWWW.NAsyncCallback getUserStatistics = delegate (bool success, object data, object extra)
        {
            if (success)
            {
                Hashtable userData = data as Hashtable;
                if ((bool)userData["status"])
                {
                    Hashtable detail = userData["detail"] as Hashtable;
                    Hashtable statistics = detail["statistics"] as Hashtable;
                    // Statistics are handed to SetData, and the user dialog is then refreshed from
                    // the full user data, not just from the statistics table.
                    BrarezaSetting.currUser.data.statistics.SetData(statistics);
                    lobbyUI.userDialog.SetInfo(BrarezaSetting.currUser.data);
                }
            }
        };

        string url = string.Format("{0}/learners/statistics?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);

        yield return StartCoroutine(NWWW.doWebAsyncAccess(url, getUserStatistics, null, this));

    }

    /// <summary>
    /// Runs GameManager's uninstall coroutine and routes each progress message it reports to the
    /// AppStatus overlay.
    /// </summary>
    IEnumerator doDeleteGame()
    {
        Action<string> onShow = delegate (string message)
        {
            AppStatus.instance.Show(message);
        };

        yield return StartCoroutine(GameManager.DoUnintall(this, onShow));

    }

    IEnumerator getGameResult()
    {
        // latest=true with limit=3 asks for the three most recent records only.
        String url = string.Format("{0}/learners/records?tokens={1}&latest=true&limit=3&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);

        NWWW.NAsyncCallback getGameResult = delegate (bool success, object data, object extra)
        {
            if (success)
            {
                Hashtable resultData = data as Hashtable;
                if ((bool)resultData["status"])
                {
                    Hashtable detail = resultData["detail"] as Hashtable;
                    // The records list is replaced as returned; the as-cast gives null if
                    // "records" is missing or is not an array.
                    BrarezaSetting.currUser.gameRecords = detail["records"] as ArrayList;

                }
            }
        };

        yield return StartCoroutine(NWWW.doWebAsyncAccess(url, getGameResult, null, this));

    }

    /// <summary>
    /// Builds the products URL and leaves fetching and parsing to Product.GetProductsList.
    /// </summary>
    IEnumerator getProducts()
    {
        string url = string.Format("{0}/learners/products?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);

        yield return StartCoroutine(Product.GetProductsList(url, this));
    }

    /// <summary>
    /// Only the first post of the system top posts is shown. The title is set on the shared message
    /// box before ShowOK displays the content.
    /// </summary>
    IEnumerator getMeassage()
    {
        NWWW.NAsyncCallback getMsg = delegate (bool success, object data, object extra)
        {
            if (success)
            {
                Hashtable resultData = data as Hashtable;
                if ((bool)resultData["status"])
                {
                    Hashtable detail = resultData["detail"] as Hashtable;
                    ArrayList posts = detail["posts"] as ArrayList;
                    if (posts.Count > 0)
                    {
                        resultData = posts[0] as Hashtable;
                        string title = (string)resultData["title"];
                        // The "@<<<" prefix is passed on to the message box as part of the text.
                        string content = "@<<<" + (string)resultData["content"];

                        MessageBox.instance.SetTitle(title);
                        MessageBox.instance.ShowOK(content, "确定", null);
                    }

                }
            }
        };

        string url = string.Format("{0}/learners/posts/top/system?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);

        yield return StartCoroutine(NWWW.doWebAsyncAccess(url, getMsg, null, this));

    }

    /// <summary>
    /// Opens the settings dialog and records an analytics event labelled "点击设置".
    /// </summary>
    public void Config()
    {
        ConfigDialog.instance.Show();
        ActionAnalyses.instance.UploadData(string.Empty, 0, "点击设置");
    }

    /// <summary>
    /// Opens the external browser on the token authentication endpoint with an empty redirect;
    /// GoShop uses the same endpoint with "/shop" as the redirect.
    /// </summary>
    public void GoBBS()
    {
        string url = string.Format("{0}/learners/tokens/authenticate?tokens={1}&redirect={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, string.Empty);
        Application.OpenURL(url);
    }

    public void GoShop()
    {
        string url = string.Format("{0}/learners/tokens/authenticate?tokens={1}&redirect={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, "/shop");
        Application.OpenURL(url);
    }

    public void GoExit()
    {
        // Skipped while any message box or the user dialog is showing, so repeated Escape presses
        // do not stack exit prompts.
        if (!MessageBox.instance.IsShow() && !lobbyUI.userDialog.IsShow())
        {
            MessageBox.instance.escCancel = false;
            MessageBox.instance.ShowOkCancel("您确定要退出吗？", "退出", "取消", Application.Quit, null);
        }

    }

    /// <summary>
    /// Converts the tags response into a list of name tables, and as a side effect adds each tag's
    /// courses to GameManager.gamelist under the tag name.
    /// </summary>
    ArrayList tagDataConverter(string text)
    {
        // JSON.JsonDecode output is cast with as, so a response that is not a JSON object leaves
        // parsedTags null and the status lookup throws.
        Hashtable parsedTags = JSON.JsonDecode(text) as Hashtable;
        ArrayList tagList = new ArrayList();

        if ((bool)parsedTags["status"])
        {
            ArrayList results = parsedTags["results"] as ArrayList;

            // Each tag adds one name table to the result, in server order, including tags that
            // have no games array.
            foreach (Hashtable tag in results)
            {
                Hashtable t = new Hashtable();
                t["name"] = (string)tag["name"];
                tagList.Add(t);

                ArrayList games = tag["games"] as ArrayList;
                // Tags without a games array get a name table but no gamelist entry.
                if (games != null)
                {
                    List<DownloadableGame> list = new List<DownloadableGame>();
                    foreach (Hashtable game in games)
                    {
                        Hashtable pkg = game["games_package"] as Hashtable;
                        Hashtable layout = game["layout"] as Hashtable;
                        Hashtable type = game["type"] as Hashtable;

                        // h flattens the nested server objects (package, layout, type, author)
                        // into one table for the DownloadableGame constructor.
                        Hashtable h = new Hashtable();
                        h["tagname"] = (string)t["name"];
                        h["name"] = (string)game["name"];
                        h["code"] = (string)game["code"];
                        h["popular"] = game["popular"];
                        h["id"] = (string)game["id"];
                        h["layout_id"] = (string)game["layout_id"];

                        h["param"] = (string)game["params"];
                        // A debug setting can override the server's paid flag for all courses.
                        if (BrarezaSetting._debugPaid)
                            h["paid"] = BrarezaSetting._debugPaidValue;
                        else
                            h["paid"] = game["paid"];

                        // "free" is unboxed directly to bool, so a missing "free" key throws here.
                        bool free = (bool)game["free"];
                        h["free"] = free;
                        // Free courses are always treated as paid, i.e. accessible.
                        if (free) h["paid"] = true;
                        h["type"] = type["value"];


                        h["layout"] = layout["value"];



                        // Without games_package, the url, version, md5, size, image and video
                        // fields are left out of h.
                        if (pkg != null)
                        {
                            Hashtable mainvod = pkg["main_vod"] as Hashtable;
                            Hashtable sidevod = pkg["side_vod"] as Hashtable;
                            Hashtable tutorialvod = pkg["tutorial_vod"] as Hashtable;

                            h["url"] = (string)pkg["url"];
                            // Package and image version strings are converted with
                            // MyUtility.stringToVersion before being stored.
                            h["version"] = MyUtility.stringToVersion((string)pkg["version"]);
                            h["md5"] = (string)pkg["md5"];
                            h["imageUrl"] = (string)pkg["image_url"];
                            h["imageVersion"] = MyUtility.stringToVersion((string)pkg["image_version"]);
                            h["guideimageUrl"] = (string)pkg["guide_image_url"];

                            h["size"] = pkg["size"];
                            if (mainvod != null)
                            {
                                h["main_vod"] = (string)mainvod["url"];
                                h["main_vod_size"] = mainvod["size"];
                            }
                            if (sidevod != null)
                            {
                                h["side_vod"] = (string)sidevod["url"];
                                h["side_vod_size"] = sidevod["size"];
                            }
                            if (tutorialvod != null)
                            {
                                h["tutorial_vod"] = (string)tutorialvod["url"];
                                h["tutorial_vod_size"] = tutorialvod["size"];
                            }


                        }
                        if (game.ContainsKey("games_author"))
                        {
                            Hashtable auth = game["games_author"] as Hashtable;
                            if (auth != null)
                            {
                                Hashtable qrcode = auth["qr_code"] as Hashtable;
                                // Only the "weixin" entry of the author's QR codes is kept.
                                h["weixinQRCode"] = qrcode["weixin"];
                            }
                        }
                        list.Add(new DownloadableGame(h));
                    }
                    // Dictionary Add throws if two tags share a name or a tag is named "我的课程",
                    // since loadTag adds that key first.
                    GameManager.gamelist.Add((string)t["name"], list);
                }
            }
        }
        return tagList;
    }
    IEnumerator loadTag()
    {
        // "我的课程" and its ids (mygamelist) start empty here; SetMyLesson fills them later from
        // installed courses.
        GameManager.gamelist.Clear();
        // Seeded right after the clear, so "我的课程" always exists as a key, even when it holds no
        // courses.
        GameManager.gamelist.Add("我的课程", new List<DownloadableGame>());
        GameManager.mygamelist.Clear();

        String url = string.Format("{0}/learners/games/tags?tokens={1}&version=3&auth_string={2}", BrarezaSetting.currApiHost, BrarezaSetting.currUser.token, BrarezaSetting.sParam);
        // tagDataConverter is passed to GameTag.GetTagsList as its converter, and that is how
        // gamelist gets filled during this call.
        yield return StartCoroutine(GameTag.GetTagsList(url, this, new GameTag.DataConverter(tagDataConverter)));
    }

    /// <summary>
    /// Clears and rebuilds the tag buttons from GameTag.GetTags. A null tag still gets a button
    /// with an empty label, so button positions match list positions.
    /// </summary>
    public void setupTagList()
    {
        lobbyUI.tagList.Clear();

        List<GameTag> tagList = GameTag.GetTags();

        foreach (GameTag tag in tagList)
        {
            lobbyUI.tagList.Add(tag != null ? tag.name : string.Empty);
        }
        // Key navigation is wired after all tag buttons exist, so it covers the full list.
        lobbyUI.tagList.SetButtonKey(lobbyUI.tagHelper, lobbyUI.gameListHelper);

        if (lobbyUI.tagList.items.Count > 1)
        {//默认显示推荐课程
            // Uses the same index 1 that DoRefreshTask later focuses, so the focused tag is also
            // the active one.
            activeTag(lobbyUI.tagList.items[1].text);
        }
        // The VIP button's up target copies whatever the tag helper's left target currently is.
        lobbyUI.vipBtnHelper.onUp = lobbyUI.tagHelper.onLeft;
    }

    /// <summary>
    /// Does nothing unless the active tag item is active. Otherwise it rewires key navigation
    /// around that tag, rebuilds the course area for it and keeps it scrolled into view.
    /// </summary>
    public void ActiveTagTab()
    {
        if (lobbyUI.tagList.activeItem.active)
        {
            lobbyUI.tagHelper.onUp.gameObject.GetComponent<UIKeyNavigation>().onDown = lobbyUI.tagList.activeItem.gameObject;
            lobbyUI.gameListHelper.onLeft = lobbyUI.tagList.activeItem.gameObject;
            Debug.Log(lobbyUI.tagList.activeItem.text);
            setupGameList(lobbyUI.tagList.activeItem.text);
            // Set after setupGameList, because that call updates gameListHelper.onRight for the
            // new tag's contents.
            lobbyUI.tagList.activeItem.gameObject.GetComponent<UIKeyNavigation>().onRight = lobbyUI.gameListHelper.onRight;
            // Scrolls the tag list by 80 units when the active tag drifts beyond world-space
            // limits around 0.7, keeping it visible.
            if (-(lobbyUI.tagList.activeItem.transform.position.y - 0.7f) > 1.3f)
            {
                lobbyUI.tagList.scrollView.MoveRelative(new Vector3(0, 80, 0));
            }
            else if ((lobbyUI.tagList.activeItem.transform.position.y > 0.7f))
            {
                lobbyUI.tagList.scrollView.MoveRelative(new Vector3(0, -80, 0));
            }
            // Calls Layout when the tag's local y is above minus the height of its first child
            // texture. For example, with a height of 80, a y of -50 triggers it and a y of -120
            // does not.
            if (lobbyUI.tagList.activeItem.transform.localPosition.y > -lobbyUI.tagList.activeItem.transform.GetChild(0).GetComponent<UITexture>().height)
            {
                lobbyUI.tagList.Layout();
            }
            // Runs after any scroll or relayout, so the view is clamped to its content last.
            lobbyUI.tagList.scrollView.RestrictWithinBounds(true);
        }


    }

    private void activeTag(string tag)
    {
        // Unused assets are unloaded in a separate coroutine that is started before the tag
        // switch; the switch does not wait for it.
        StartCoroutine(doRelease());
        lobbyUI.tagList.ActiveItem(tag);
    }
    IEnumerator doRelease()
    {
        yield return Resources.UnloadUnusedAssets();
    }
    private void setupGameList(string tag)
    {
        // Runs on every tag switch, so courses installed since the last switch appear in "我的课程".
        SetMyLesson();
        // The "我的" tag shows the personal info panel instead of a course grid; children 0, 4 and 8
        // get their left key wired back to the tag list.
        if (tag.Equals("我的"))
        {
            lobbyUI.gameListNormal.gameObject.SetActive(false);
            lobbyUI.myInfoUI.gameObject.SetActive(true);
            lobbyUI.gameListHelper.onRight = this.lobbyUI.myInfoUI.transform.GetChild(0).gameObject;
            this.lobbyUI.myInfoUI.transform.GetChild(0).GetComponent<UIKeyNavigation>().onLeft = lobbyUI.gameListHelper.onLeft;
            this.lobbyUI.myInfoUI.transform.GetChild(4).GetComponent<UIKeyNavigation>().onLeft = lobbyUI.gameListHelper.onLeft;
            this.lobbyUI.myInfoUI.transform.GetChild(8).GetComponent<UIKeyNavigation>().onLeft = lobbyUI.gameListHelper.onLeft;
            setlastgames();
        }
        else
        {
            lobbyUI.gameListNormal.gameObject.SetActive(true);
            lobbyUI.myInfoUI.gameObject.SetActive(false);
            lobbyUI.gameListNormal.Clear();
            // Only the non-"我的" tags read gamelist here; each course is added to the grid in list
            // order.
            List<DownloadableGame> list = GameManager.GetGameListWithTag(tag);
            foreach (DownloadableGame game in list)
            {
                lobbyUI.gameListNormal.Add(game, true);
            }

            // repositionNow asks the grid root to re-lay out its children after the rebuild.
            lobbyUI.gameListNormal.root.repositionNow = true;
            if (lobbyUI.gameListNormal.root.transform.childCount > 0)
            {
                // The first course becomes the right target from the helper. With an empty list,
                // onRight keeps its previous value.
                lobbyUI.gameListHelper.onRight = lobbyUI.gameListNormal.root.transform.GetChild(0).gameObject;
            }

            lobbyUI.gameListNormal.SetupButtonKey(lobbyUI.gameListHelper);
            lobbyUI.gameListNormal.uianchor.enabled = true;
        }
        // Records the active tag name as an analytics event on every switch.
        ActionAnalyses.instance.UploadData(string.Empty, 0, lobbyUI.tagList.activeItem.text);

    }
    /// <summary>
    /// Moves the course grid root back to its local origin, the start of the list.
    /// </summary>
    public void resettablepos()
    {
        this.lobbyUI.gameListNormal.root.transform.localPosition = Vector3.zero;
    }

    public void setlastgames()
    {
        for (int i = 0; i < lastgames.Length; i++)
        {
            lastgames[i].SetActive(false);
        }
        // Recent courses are stored as one semicolon-separated string; display stops at the first
        // empty or unknown code, so entries after a gap are hidden.
        string[] game = PlayerPrefs.GetString("lastgames", string.Empty).Split(';');
        for (int i = 0; i < game.Length; i++)
        {
            // For example, "a;;b" shows only a, and an empty stored value splits into one empty
            // entry, so no slot is shown.
            if (game[i].Length > 0 && !string.IsNullOrEmpty(game[i]) && (GameManager.GetGameInfo(game[i])!=null))
            {
                lastgames[i].SetActive(true);
                lastgames[i].GetComponent<UIGameListItem>().SetGame(GameManager.GetGameInfo(game[i]));
            }
            else
                break;
        }
    }

    /// <summary>
    /// Adds installed courses to "我的课程" by looking each installed game ID up in the current
    /// catalogue.
    /// </summary>
    private void SetMyLesson()
    {
        // mygamelist keeps a course from being added to "我的课程" more than once across repeated
        // calls.
        foreach (string gamename in GameManager.installGames.Keys)
        {
            // One installed entry can carry several game IDs, and each is checked on its own.
            foreach (string gameid in GameManager.installGames[gamename].gameID)
            {
                if (!GameManager.mygamelist.Contains(gameid))
                {
                    DownloadableGame game = GameManager.GetGameInfo(gameid);
                    // Installed courses missing from the current catalogue are skipped.
                    if (game == null)
                        continue;
                    GameManager.gamelist["我的课程"].Add(game);
                    GameManager.mygamelist.Add(gameid);
                }
            }
        }
    }
}

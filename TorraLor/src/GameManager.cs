/*
 * Keeps the catalog of downloadable games, the on-disk record of installed packages and two work
 * queues, and runs the install pipeline on a coroutine owned by a hidden persistent object.
 * InstallGame only enqueues a GameInstallData. DoGameDownloadAndInstall takes entries in order
 * and, for each one, checks or downloads the zip by MD5, extracts it into a folder named after the
 * MD5 and fetches the optional videos. It then records the result in installGames, which is keyed
 * by MD5 and written to GameInstall.data as JSON. Progress goes back through each entry's
 * callback, and the last event is cached so a listener attached later can replay it. Uninstalls
 * are queued by key in the same way and run when a caller drives DoUnintall.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Text;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;


public class GameManager
{
    #region game download
    /// <summary>
    /// One queued install: the game, its listener and the last event sent, kept so UpdateInstall
    /// and UpdateDonwloadState can replay the current state to a listener attached later.
    /// </summary>
    public class GameInstallData
    {
        public DownloadableGame game;
        public GameManager.OnInstallEvent onInstall = null;
        public InstallEvent lastEvent = InstallEvent.WaitInQueue;
        public object lastEventParam = null;
        /// <summary>
        /// Records the event before calling the listener, so the cached state stays current even
        /// while no listener is set.
        /// </summary>
        public void SendInstallEvent(InstallEvent evt, object p)
        {
            lastEvent = evt;
            lastEventParam = p;
            if (onInstall != null)
                onInstall(evt, p);
        }
    }
    public delegate ArrayList DataConverter(string data);
    public delegate void OnInstallEvent(InstallEvent evt, object paream);
    public enum InstallEvent
    {
        Unknown
        ,WaitInQueue
        ,StartDownload
        ,Download
        ,Download1
        ,Download2
        ,Download3
        ,EndDownload
        ,StartInstall
        ,Install
        ,EndInstall
        ,InstallFail
        ,DownloadFail
    };
    enum InstallZipStatus
    {
        Installing
        ,HashFail
        ,ExtractFail
        ,Success
    }

    /// <summary>
    /// Installed packages keyed by package MD5; IsInstalled, GetGameRootPath and getInstallGame all
    /// expect that MD5 as their key, and an entry counts as installed only while its folder exists
    /// on disk.
    /// </summary>
    static public  Dictionary<string, InstalledGame> installGames = new Dictionary<string, InstalledGame>();
    /// <summary>
    /// Two catalogs: gameList feeds GetAllGameList, while gamelist groups games under a tag and is
    /// what GetGameInfo and GetGameListWithTag search; nothing here copies entries between them.
    /// </summary>
    static public Dictionary<string, DownloadableGame> gameList = new Dictionary<string, DownloadableGame>();
    static public Dictionary<string, List<DownloadableGame>> gamelist = new Dictionary<string, List<DownloadableGame>>();
	static public List<string> mygamelist = new List<string>();//存储购买过的游戏列表
    /// <summary>
    /// FIFO of pending installs; the entry being worked on stays at index 0 until its install
    /// coroutine ends, so IsInstalling reports true for the whole install.
    /// </summary>
    static List<GameInstallData> installQueue = new List<GameInstallData>();
    static List<string> uninstallList = new List<string>();
    public static bool hasbuygame = false;

    /// <summary>
    /// Runs on first use of any static member, which is why calling the empty Init is enough to
    /// start the manager. Creates a GameObject kept across scene loads, ties save to its
    /// destruction, starts the install loop and then reads the saved install list; the loop's first
    /// step only waits on the still-empty queue, so installGames is read after load has filled it.
    /// </summary>
    static GameManager()
    {
        GameObject go = new GameObject("GameManager");
        UnityEngine.Object.DontDestroyOnLoad(go);
        ApplicationHandle handle = go.AddComponent<ApplicationHandle>();
        handle.onDestroy = save;
        handle.StartCoroutine(DoGameDownloadAndInstall(handle));
        load();
    }

    public static void Init()
    {
    }

    /// <summary>
    /// Matches the queued entry by MD5, swaps in the new listener and replays the cached last event
    /// to it at once; passing null just detaches the listener, and a game not in the queue is
    /// ignored.
    /// </summary>
    public static void UpdateInstall(DownloadableGame g, OnInstallEvent onInstall)
    {
        GameInstallData d = installQueue.Find((entry) => { return entry.game.md5 == g.md5; });
        if (d != null)
        {
            d.onInstall = onInstall; // update install call back
            if (d.onInstall != null)
            {
                d.onInstall(d.lastEvent, d.lastEventParam);
            }
        }
    }

    /// <summary>
    /// Replays each queued entry's last cached event to its listener, skipping entries without one.
    /// </summary>
    public static void UpdateDonwloadState()
    {
        foreach (var a in installQueue)
        {
            if (a.onInstall != null)
            {
                a.onInstall(a.lastEvent, a.lastEventParam);
            }
        }
    }

    /// <summary>
    /// Looks the game up by layoutID in the tagged catalog; an unknown code reads as unpaid.
    /// </summary>
    public static bool IsGamePaid(string code)
    {
        DownloadableGame game = GetGameInfo(code);
        if (game != null)
        {

            return game.paid;
        }
        return false;
    }

    /// <summary>
    /// Only queues the code, which must be the installed package's MD5 key; deletion happens when a
    /// caller runs DoUnintall.
    /// </summary>
    public static void UninstallGame(string code)
    {
        uninstallList.Add(code);
    }

    public static bool WantUninstallGame()
    {
        return uninstallList.Count > 0;
    }

    /// <summary>
    /// Works the uninstall queue front to back, one game per nested coroutine, and removes a code
    /// only after its coroutine finishes, so WantUninstallGame stays true meanwhile.
    /// </summary>
    public static IEnumerator DoUnintall(MonoBehaviour m, Action<string> onShow)
    {
        while (uninstallList.Count > 0)
        {
            string code = uninstallList[0];
            yield return m.StartCoroutine(doUninstallOneGame(m, code, onShow));
            uninstallList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Deletes the package folder recursively and drops the entry from installGames only when the
    /// folder existed and the delete did not throw; a missing folder leaves the entry in place. The
    /// removal reaches GameInstall.data only on the next save, and onShow is called only after a
    /// successful delete.
    /// </summary>
    public static IEnumerator doUninstallOneGame(MonoBehaviour m, string code, Action<string> onShow)
    {
        InstalledGame ig = getInstallGame(code);
        if (ig != null)
        {
            bool successDelete = false;
            string error = null;
            try
            {
                if (Directory.Exists(ig.path))
                {
                    Directory.Delete(ig.path, true);
                    successDelete = true;
                    installGames.Remove(ig.md5);
                }
            }
            catch (Exception ex)
            {
                error = ex.ToString();
            }
            if (error != null)
            {
                Debug.Log(error);
            }
            if (successDelete)
            {
                string msg = "正在删除课程：" + ig.name;
                if (onShow != null)
                {
                    onShow(msg);
                }
            }
        }
        yield break;
    }

	/// <summary>
	/// Creates the data folder if needed and fills installGames from GameInstall.data, a JSON array
	/// with one hashtable per InstalledGame; with no file the dictionary stays empty, and a
	/// repeated MD5 in the file makes Dictionary.Add throw.
	/// </summary>
	static void load()
    {
        Debug.Log("load game install info.");
        string data_path = BrarezaSetting.gameDataPath + "/GameInstall";
        if (!Directory.Exists(data_path))
        {
            Directory.CreateDirectory(data_path);
        }
        string _file = data_path + "/GameInstall.data";
        if (File.Exists(_file))
        {
            string _text = File.ReadAllText(_file);
            ArrayList al = JSON.JsonDecode(_text) as ArrayList;
            foreach (Hashtable hash in al)
            {
                InstalledGame g = new InstalledGame(hash);
                installGames.Add(g.md5, g);
            }
        }
    }
    static public void Save()
    {
        save();
    }
    /// <summary>
    /// Overwrites GameInstall.data in UTF-8 with every entry of installGames; it runs after each
    /// finished install and when the manager's GameObject is destroyed.
    /// </summary>
    static void save()
    {
        Debug.Log("save game install info.");
        string data_path = BrarezaSetting.gameDataPath + "/GameInstall";
        if (!Directory.Exists(data_path))
        {
            Directory.CreateDirectory(data_path);
        }
        string _file = data_path + "/GameInstall.data";
        ArrayList al = new ArrayList();
        foreach (InstalledGame g in installGames.Values)
        {
            al.Add(g.ToHashtable());
        }
        File.WriteAllText(_file, JSON.JsonEncode(al), System.Text.Encoding.UTF8);
    }

    /// <summary>
    /// True only when the MD5 is known, its path is non-empty and that folder still exists, so a
    /// folder removed from disk counts as not installed.
    /// </summary>
    public static bool IsInstalled(string game)
    {
        if (installGames.ContainsKey(game))
        {
            InstalledGame g = installGames[game];
            return g.path.Length > 0 && Directory.Exists(g.path);
        }
        return false;
    }
	//该函数用来判断当前游戏是否在数校中使用
    public static bool IsInTheGameList(string md5, string gameid)
    {
        // Applies the same installed test as IsInstalled, then requires gameid to be in the
        // entry's gameID list; an entry whose folder is gone gives false whatever its ids.
        if (installGames.ContainsKey(md5))
        {
            InstalledGame g = installGames[md5];
            if (g.path.Length > 0 && Directory.Exists(g.path))
            {
                if (g.gameID.Contains(gameid))
                {
                    return true;
                }
                else
                { return false; }

            }
        }
        return false;
    }
     //非当前版本的游戏是否在数校中使用，根据此方法，得到该游戏在其它方法中下载版本，及相对应数据校的ID
       
    public static string GetOldMD5(string gameid, out List<string> ids)
    {
        // Returns the MD5 key of the first installed entry met in dictionary order whose gameID
        // list holds gameid, and copies that whole list into ids; the folder is not checked. With
        // no match it returns an empty string and ids stays empty.
        ids = new List<string>();
        foreach (string each in installGames.Keys)
        {
            foreach (string eachgameid in installGames[each].gameID)
            {
                if (gameid == eachgameid)
                {
                    foreach (string nextId in installGames[each].gameID)
                    {
                        ids.Add(nextId);
                    }
                    return each;

                }
            }
          
        }
        return "";

    }
    /// <summary>
    /// Number of ids tied to an installed package, or 0 when the MD5 is unknown or its folder is
    /// gone.
    /// </summary>
    public static int GetGameIdListNumber(string md5)
    {
        if (installGames.ContainsKey(md5))
        {
            InstalledGame g = installGames[md5];
            if (g.path.Length > 0 && Directory.Exists(g.path))
            {
                return g.gameID.Count;
             }
        }
        return 0;
    }
    public static string GetGameRootPath(string game)
    {
        if (IsInstalled(game))
        {
            InstalledGame g = installGames[game];
            return g.path;
        }
        return string.Empty;
    }
    /// <summary>
    /// Unlike IsInstalled, this returns the entry even when its folder is missing.
    /// </summary>
    public static InstalledGame getInstallGame(string game)
    {
        return installGames.ContainsKey(game) ? installGames[game] : null;
    }

    #endregion




    /// <summary>
    /// Returns a new list, so callers can change it without touching gameList.
    /// </summary>
    static public List<DownloadableGame> GetAllGameList()
    {
        List<DownloadableGame> all = new List<DownloadableGame>();
        all.AddRange(gameList.Values);
        return all;
    }
    /// <summary>
    /// Linear search across every tag's list by layoutID; a game listed under several tags is
    /// returned from the first list enumerated, and null comes back when no list holds it.
    /// </summary>
    public static DownloadableGame GetGameInfo(string game)
    {
        foreach (List<DownloadableGame> lg in gamelist.Values)
        {
            foreach (DownloadableGame dg in lg)
            {
                if (dg.layoutID.Equals(game))
                {
                    return dg;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// The Dictionary indexer throws KeyNotFoundException for a tag that has no list.
    /// </summary>
    public static List<DownloadableGame> GetGameListWithTag(string tag)
    {
        return gamelist[tag];
    }
    
    #region game install

    public static bool IsInstalling()
    {
        return installQueue.Count > 0;
    }
    /// <summary>
    /// Matches queued entries by code, while UpdateInstall matches them by MD5.
    /// </summary>
    public static bool IsInstalling(DownloadableGame g)
    {
        return installQueue.FindIndex((entry)=>{return entry.game.code == g.code;}) >= 0;
    }
    /// <summary>
    /// Appends without checking the queue, so a game already queued is added and installed again
    /// unless the caller checks IsInstalling(g) first.
    /// </summary>
    public static void InstallGame(DownloadableGame g, OnInstallEvent onInstall)
    {
        installQueue.Add(new GameInstallData(){game = g, onInstall = onInstall, lastEvent = InstallEvent.WaitInQueue});
    }
    /// <summary>
    /// Never ends: polls every 0.1 s while the queue is empty, then runs the head entry's install
    /// to completion and removes it whether it succeeded or failed.
    /// </summary>
    public static IEnumerator DoGameDownloadAndInstall(MonoBehaviour m)
    {
        while (true)
        {
            while (installQueue.Count == 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
            GameInstallData d = installQueue[0];
            yield return m.StartCoroutine(DoInstallGame(d, m));
            installQueue.RemoveAt(0);
        }
    }
    /// <summary>
    /// Hashes the whole file and formats the digest as lowercase hex without separators, e.g. bytes
    /// 0A 1B give "0a1b", the form compared against g.md5.
    /// </summary>
    static string GetMD5(string path)
    {
        using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            MD5 md = new MD5CryptoServiceProvider();
            byte[] hash = md.ComputeHash(file);
            string a = BitConverter.ToString(hash);
            a = a.Replace("-", "").ToLower();
            return a;
        }
    }
    /// <summary>
    /// Steps for one entry, in order: reuse a cached zip whose hash matches or else download and
    /// hash it, extract it into GameInstall/&lt;md5&gt;, download up to three videos, then record
    /// the package and save. A failed zip download or extraction ends the coroutine before anything
    /// is recorded, while a failed video download ends it after extraction.
    /// </summary>
    static IEnumerator DoInstallGame(GameInstallData d, MonoBehaviour m)
    {
        var g = d.game;
        Debug.Log("install " + g.md5 + "  from  " + g.url);
        string tmpDownloadPath = Application.persistentDataPath + "/tmp";
        if (!Directory.Exists(tmpDownloadPath))
        {
            Directory.CreateDirectory(tmpDownloadPath);
        }
        // The cached zip is named by code but checked by MD5, so a file left from another version
        // of the same code fails the check and is downloaded again.
        string file = tmpDownloadPath + "/" + g.code + ".zip";
        var zipPath = file;
        var downloadOk = false;
        var downloadFail = false;
        bool fileExist = System.IO.File.Exists(zipPath);
        if (fileExist)   // found a cached package, check md5 here.
        {
            Debug.Log("found a download package, check md5 now");
            // Hashing runs on a worker thread while the coroutine polls the finish flag every 0.1
            // s, so frames keep running; any error only leaves downloadOk false, which forces a
            // fresh download.
            bool finish = false;
			//创建一个线程
			Thread checkthread =new Thread(() => {
                try
                {
                    string a = GetMD5(zipPath);
                    if (g.md5.ToLower() == a.ToLower())
                    {
                        downloadOk = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message);
                }
                finish = true;
            });
			//启动线程
            checkthread.Start();

            while (!finish)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        // Completion callback shared by the zip and every video: success sets downloadOk and sends
        // EndDownload, failure sets downloadFail and sends DownloadFail only once the user closes
        // the message box.
        NWWW.NAsyncCallback onFileDownload = (bool success, object data, object extra) =>
        {
            if (success)
            {
                downloadOk = true;
                d.SendInstallEvent(InstallEvent.EndDownload, null);
            }
            else
            {
                downloadFail = true;
                MessageBox.instance.ShowOK("下载失败, 请稍候再试", "确定", () =>
                {
                    d.SendInstallEvent(InstallEvent.DownloadFail, null);
                });
            }
        };
        WWWDisposer.OnDownload onDownload = (NWWW www) =>
        {
            d.SendInstallEvent(InstallEvent.Download, www);
        };
        d.SendInstallEvent(InstallEvent.StartDownload, null);
        // An empty url skips the zip entirely; downloadOk then stays false, so nothing is
        // extracted and only the videos are fetched.
        if (g.url.Length > 0)
        {
            if (!fileExist || !downloadOk)
            {
                Debug.Log("start download gamepackage at " + g.url);
                yield return m.StartCoroutine(NWWW.Download(g.url, file, onFileDownload, m, onDownload));
                // A completed download is hashed again on the main thread; on a mismatch the
                // callback's failure path is run directly, so the user sees the same message as
                // for a network error.
                if (downloadOk && g.md5.ToLower() != GetMD5(zipPath))
                {
                    downloadOk = false;
                    onFileDownload(false, null, null);
                }
            }
            if (!downloadOk)
            {
                yield break;
            }
        }
        string exportLocation = BrarezaSetting.gameDataPath + "/GameInstall/";
        // Packages live in a folder named by MD5, the same value used as their installGames key.
        var packagePath = exportLocation + g.md5;
        if (!Directory.Exists(packagePath))
        {
            Directory.CreateDirectory(packagePath);
        }
        if (downloadOk)
        {
            var zipfilePath = zipPath;
            // Makes SharpZipLib decode entry names with the UTF-8 code page.
            ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;

            if (d.onInstall != null)
            {
                d.SendInstallEvent(InstallEvent.StartInstall, null);
            }
            ZipEntry zip = null;
            ZipInputStream zipInStream = null;
            zipInStream = new ZipInputStream(File.OpenRead(zipfilePath));
            // Extracts one entry per frame by waiting for end of frame after each. A failing entry
            // sends InstallFail and stops; the finally still closes the stream, because leaving an
            // iterator through yield break runs it.
            try
            {
                while ((zip = zipInStream.GetNextEntry()) != null)
                {
                    Debug.Log("name is:" + zip.Name + " zipStream " + zipInStream);
                    if (!UnzipFile(zip, zipInStream, packagePath))
                    {
                        d.SendInstallEvent(InstallEvent.InstallFail, null);
                        yield break;
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            finally
            {
                zipInStream.Close();
            }
            Debug.Log("解压完成：");
            // The zip is deleted only after a full extraction, so after a failed extraction it
            // stays for the hash check on the next attempt.
            if (File.Exists(zipfilePath))
            {
                File.Delete(zipfilePath);
            }
        }
        // Each video reports progress under its own event, Download1 to Download3, so a listener
        // can tell them apart, but all share onFileDownload for completion.
        WWWDisposer.OnDownload onDownload1 = (NWWW www) =>
        {
            d.SendInstallEvent(InstallEvent.Download1, www);
        };
        WWWDisposer.OnDownload onDownload2 = (NWWW www) =>
        {
            d.SendInstallEvent(InstallEvent.Download2, www);
        };
        WWWDisposer.OnDownload onDownload3 = (NWWW www) =>
        {
            d.SendInstallEvent(InstallEvent.Download3, www);
        };
        Debug.Log("start download gamepackage at " + g.main_vod);
        if (g.main_vod.Length > 0)
        {
            yield return m.StartCoroutine(NWWW.Download(g.main_vod, packagePath + "/main.mp4", onFileDownload, m, onDownload1));
        }
        Debug.Log("start download gamepackage at " + g.side_vod);
        if (g.side_vod.Length > 0)
        {
            yield return m.StartCoroutine(NWWW.Download(g.side_vod, packagePath + "/side.mp4", onFileDownload, m, onDownload2));
        }
        Debug.Log("start download gamepackage at " + g.tutorial_vod);
        if (g.tutorial_vod.Length > 0)
        {
            yield return m.StartCoroutine(NWWW.Download(g.tutorial_vod, packagePath + "/tutorial.mp4", onFileDownload, m, onDownload3));
        }
        // Any failed download, zip or video, leaves the package unrecorded, although extracted
        // files stay on disk.
        if (downloadFail)
        {
            yield break;
        }
        // A reinstall of the same MD5 reuses the entry, keeping its gameID list and only updating
        // version; a new entry starts with this game's layoutID as its only id.
        InstalledGame ig = getInstallGame(g.md5);
        if (ig == null)
        {
            ig = new InstalledGame();
            ig.name = g.name;
            ig.md5 = g.md5;
            installGames.Add(ig.md5, ig);
            ig.gameID.Add(g.layoutID);//能代表该条数据库中的游戏已安装    
        }
        ig.version = g.version;
        Save();
        d.SendInstallEvent(InstallEvent.EndInstall, null);
    }
    /// <summary>
    /// Extracts one entry and returns false only when an exception is thrown. The archive's first
    /// folder is dropped and only the second path segment is kept, so "pkg/main.json" becomes
    /// dirPath/main.json, while a name with no slash throws on val[1] and fails the install.
    /// </summary>
    static bool UnzipFile(ZipEntry zip , ZipInputStream zipInStream, string dirPath)
    {
        try
        {
            if (!string.IsNullOrEmpty(zip.Name))
            {
                string unzipUrl = dirPath;
                unzipUrl += "/";
                //判断压缩文件中的目录
                if (!IsDirectory(zip.Name))
                {
                    string[] val = zip.Name.Split('/');
                    unzipUrl += val[1];
                    // GetFullPath resolves "..", so an entry such as "pkg/../x" resolves outside
                    // dirPath and is skipped; a skipped entry counts as success.
                    if (!IsInsideFolder(unzipUrl, dirPath))
                    {
                        Debug.Log("Skip zip entry outside package folder: " + zip.Name);
                        return true;
                    }
                }
                //判断文件是否是目录
                if (IsDirectory(unzipUrl))
                {
                    // A directory entry leaves unzipUrl as dirPath plus "/", so this branch only
                    // re-creates the package folder itself.
                    Debug.Log("Create  file path " + unzipUrl);
                    if (!Directory.Exists(unzipUrl))
                    {
                        Directory.CreateDirectory(unzipUrl);
                    }
                }
                else//不是文件目录，而是文件的情况
                {
                    //创建一个空的文件
                    FileStream fileObj = null;
                    // An earlier file of the same name is replaced. Read returns 0 at the end of
                    // the current entry rather than the whole archive, so the loop copies exactly
                    // this entry in chunks of up to 2048 bytes.
                    if (File.Exists(unzipUrl)) {
                        File.Delete(unzipUrl);
                    }
                    fileObj = File.Create(unzipUrl);
                    try
                    {
                        int count = 2048;
                        byte[] data = new byte[2048];
                        //用ZipInputStream读取流
                        while (true)
                        {
                            count = zipInStream.Read(data, 0, data.Length);
                            if (count > 0)
                            {
                                //如果当前数据大于0 比如是2048
                                //那么按照文件对象信息数据流进行写入数据
                                fileObj.Write(data, 0, count);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    finally
                    {
                        fileObj.Close();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Appends a separator to the root so a sibling sharing its prefix, such as "/data/abcd"
    /// against "/data/abc", is not taken as inside; the comparison is ordinal.
    /// </summary>
    static bool IsInsideFolder(string path, string baseDir)
    {
        string full = Path.GetFullPath(path);
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return full.StartsWith(root, StringComparison.Ordinal);
    }
    //判断是否是一个具体的目录
    static bool IsDirectory(string path)
    {
        // Only a trailing '/' marks a directory; callers pass non-empty strings, since an empty
        // one would make the index throw.
        if (path[path.Length - 1] == '/')
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion

    public static string getResourcePath(string path)
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return "file:///" + path;
        }
        return "file://" + path;
    }
    /// <summary>
    /// A file name containing '/' is taken as a full path, and path is then ignored.
    /// </summary>
    public static string getResourcePath(string path, string file)
    {
        if (file.Contains("/"))
        {
            return getResourcePath(file);
        }
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return "file:///" + path + "/" + file;
        }
        return "file://" + path + "/" + file;
    }
    /// <summary>
    /// Reverses getResourcePath, removing the prefix wherever it appears in the string.
    /// </summary>
    public static string TrimFileProtocol(string path)
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return path.Replace("file:///", "");
        }
        return path.Replace("file://", "");
    }
    /// <summary>
    /// Reads root/package.json, decodes it as a hashtable and hands it to the package's own loader,
    /// finishing only when that coroutine does.
    /// </summary>
    public static IEnumerator LoadGame(string root, GamePackage pack, MonoBehaviour mb)
    {
        string file = root + "/package.json";
        Debug.Log("GameManager.LoadGame" + file);
        Hashtable package = JSON.JsonDecode(File.ReadAllText(file)) as Hashtable;
        yield return mb.StartCoroutine(pack.Load(root, package, mb));
    }
}

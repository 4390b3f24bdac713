/*
 * Shows one game in a list and acts on it when the player selects it. SetGame works out whether
 * the game can be played, must be downloaded, bought or updated. It then starts loading the icon
 * and writes a matching status label. Select uses that status to play the game at once, or to ask
 * for confirmation before buying or downloading. Downloads go through GameManager.InstallGame with
 * OnInstall as the progress callback. OnInstall updates the label through each stage and
 * re-enables the button that DoDownload disabled. SetGame must run first, because DoDownload and
 * DoPlay rely on the gameCode it stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameItem : MonoBehaviour
{
    public Lobby lobby;
    public enum ItemStatus
    {
        Unknown,
        CanPlay,
        NeedDownload,
        NeedBuy,
        NeedUpdate,
    }

    public UITexture gameIcon;
    public UILabel status;

    public string gameCode = string.Empty;
    public ItemStatus gameStatus;

    /// <summary>
    /// The icon is fetched through NWWW's cache, keyed on the image version. On failure the
    /// callback does nothing, so the previous texture stays.
    /// </summary>
    IEnumerator setImage(DownloadableGame g)
    {
        NWWW.NAsyncCallback onLoad = delegate (bool success, object data, object extra)
        {

            if (success)
            {
                NWWW www = extra as NWWW;
                gameIcon.mainTexture = www.texture;
                Debug.Log("here");
            }
        };

        yield return StartCoroutine(NWWW.LoadFromCacheOrDownload(g.imageUrl, g.imageVersion, 0, onLoad, this));
    }

    public void SetGame(DownloadableGame g)
    {
        gameCode = g.code;
        bool installed = GameManager.IsInstalled(gameCode);
        StartCoroutine(setImage(g));

        // A game counts as owned if it is free (price 0) or its code is in the current user's game
        // list. Any other game is marked NeedBuy whether or not it is installed.
        if (g.price == 0 || BrarezaSetting.currUser.userGames.IndexOf(gameCode) >= 0)
        {
            if (installed)
                gameStatus = ItemStatus.CanPlay;
            else
                gameStatus = ItemStatus.NeedDownload;
        }
        else
        {
            gameStatus = ItemStatus.NeedBuy;
        }
        // Only an owned, installed game is checked for updates. Any version mismatch, not only a
        // newer version, gives NeedUpdate.
        if (gameStatus == ItemStatus.CanPlay)
        {
            InstalledGame installGame = GameManager.getInstallGame(g.code);

            if (installGame.version != g.version)
            {
                gameStatus = ItemStatus.NeedUpdate;
            }
        }

        // Unknown has no case, so the label keeps its previous text.
        switch (gameStatus)
        {
            case ItemStatus.NeedUpdate:
                status.text = "需要更新";
                break;
            case ItemStatus.CanPlay:
                status.text = "已安装";
                break;
            case ItemStatus.NeedBuy:
                status.text = g.price + "元";
                break;
            case ItemStatus.NeedDownload:
                status.text = "未安装";
                break;
        }


    }

    /// <summary>
    /// An update reuses the same DoDownload path as a first install. Unknown does nothing.
    /// </summary>
    public void Select()
    {
        switch (gameStatus)
        {
            case ItemStatus.CanPlay:
                DoPlay();
                break;
            case ItemStatus.NeedBuy:
                MessageBox.instance.ShowOkCancel("是否要购买此项目", "是", "否", DoBuy, null);
                break;
            case ItemStatus.NeedDownload:
                MessageBox.instance.ShowOkCancel("是否要下载并安装此项目", "是", "否", DoDownload, null);
                break;
            case ItemStatus.NeedUpdate:
                MessageBox.instance.ShowOkCancel("是否要下载并安装此更新", "是", "否", DoDownload, null);
                break;
        }
    }

    void DoBuy()
    {
        Debug.Log("DoBuy");
    }

    void OnInstall(GameManager.InstallEvent evt, object paream)
    {
        // Unity's overloaded bool check is false once this component is destroyed, so installer
        // callbacks that arrive after the item is gone are ignored.
        if (!this) return;
        switch (evt)
        {
            case GameManager.InstallEvent.StartDownload:
                {
                    status.text = "下载中 ";
                }
                break;
            case GameManager.InstallEvent.Download:
                {
                    NWWW www = paream as NWWW;
                    // A size of zero is treated as 0% to avoid dividing by zero. For example, 512
                    // of 2048 bytes gives 0.25, which is shown as 25%.
                    float progress = www.dataSize > 0 ? (float)www.downloadedSize / www.dataSize : 0;
                    status.text = "下载中 " + (int)(progress * 100) + "%";
                }
                break;
            case GameManager.InstallEvent.EndDownload:
                {
                    status.text = "安装中 ";
                }
                break;
            case GameManager.InstallEvent.EndInstall:
                {
                    status.text = "安装成功 ";
                    gameStatus = ItemStatus.CanPlay;
                    UIButton btn = GetComponent<UIButton>();
                    btn.isEnabled = true;
                }
                break;
            // Either failure marks the item NeedUpdate, so the next Select offers the download
            // again.
            case GameManager.InstallEvent.DownloadFail:
            case GameManager.InstallEvent.InstallFail:
                {
                    status.text = "需要更新 ";
                    gameStatus = ItemStatus.NeedUpdate;
                    UIButton btn = GetComponent<UIButton>();
                    btn.isEnabled = true;
                }
                break;
        }
    }

    void DoDownload()
    {
        // The button stays disabled until OnInstall reports EndInstall or a failure, which blocks
        // a second download request.
        UIButton btn = GetComponent<UIButton>();
        btn.isEnabled = false;
        status.text = "等待下载中 ";

        DownloadableGame game = GameManager.GetGameInfo(gameCode);
        GameManager.InstallGame(game, OnInstall);
    }

    void DoPlay()
    {
        // This looks up the game by the gameCode stored in SetGame before moving the lobby on.
        GameInformation.currGame = GameInformation.GetGameInfo(gameCode);
        Debug.Log("DoPlay " + GameInformation.currGame);
        lobby.GoNext();
    }
}

/*
 * Result state of the fitness game. OnEnter adds the unused seconds to the game score, works out
 * calories and rank, fills FitnessResultUI, and then watermarks the captured photos one after
 * another into the result photo buttons. Commit turns the selected photos, plus the GIF when
 * chosen, into base64 strings inside one GameResult, queues it with ResultCommiter and loads the
 * Main level. It reads currTime and photos from FitnessGaming.instance, so that component must
 * still exist when this state runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using QUARORIOUtils;

public class FitnessResult : LogicalFlowAction
{

    public static GameObject commitFinishTarget;
    public static string message = string.Empty;

    public UnityEngine.UI.Text waterText;
    public UnityEngine.UI.RawImage waterImage;
    public Camera waterCamera;
    private UnityEngine.UI.CanvasScaler UICanvasRoot;

    public FitnessResultUI FitnessResultUi;


    public FitnessResult()
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        waterCamera.transform.parent.gameObject.SetActive(true);
        // The photo coroutine waits with WaitForSeconds, which uses scaled time, so a timeScale of
        // 0 would stall it.
        Time.timeScale = 1;
        if (FitnessGameLogical.instance.receiveUIEventObject)
        {
            FitnessGameLogical.instance.receiveUIEventObject.call_result();
        }
        if (QUARORIO_GAME1.soundControl.instance)
            QUARORIO_GAME1.soundControl.instance.playBgSound(0);

        //处理计时器问题
        string levelName = Loading.nextLevel;
        int minute = Loading.mGametime;
        int resultScore = FitnessGameLogical.instance.gameScore;
        // Bonus for finishing early: with mGametime 3 and currTime 150.4, 180 - 150.4 = 29.6,
        // which floors to 29 points; running past the limit gives a negative value, clamped to 0
        // below.
        int addMathScore = Mathf.FloorToInt(minute * 60 - FitnessGaming.instance.currTime);

        //计算出剩余的秒数添加到分数当中
        if (addMathScore < 0)
        {
            addMathScore = 0;
        }

        UnityEngine.Debug.Log("ResultScore=" + resultScore + " AddScore=" + addMathScore);

        FitnessResultUi.score = resultScore + addMathScore;

        UnityEngine.Debug.Log("FitnessResultUi.score=" + FitnessResultUi.score);

        // Exercise uses the calories counted during play; other levels derive them from the final
        // score through getCalorie.
        FitnessResultUi.calorie = levelName == "Exercise" ? FitnessGameLogical.instance.gameCalorie : getCalorie(Loading.myGameCode, FitnessResultUi.score);
        FitnessResultUi.time = minute * 60;

        setRanking(FitnessResultUi.score);

        FitnessResultUi.Show();

        UICanvasRoot = FitnessResultUi.transform.parent.GetComponent<UnityEngine.UI.CanvasScaler>();
        // The canvas matches width while the result screen is shown; OnExit sets it back to
        // height.
        UICanvasRoot.matchWidthOrHeight = 0;


        if (GameObject.Find("WebCamera"))
        {
            GameObject.Find("WebCamera").transform.parent.gameObject.SetActive(false);
        }

        StartCoroutine(processPhoto());
    }

    public override void OnExit()
    {

        base.OnExit();
        UICanvasRoot.matchWidthOrHeight = 1;
    }

    IEnumerator processPhoto()
    {
        // Two photos are watermarked when GIFs are in use and three otherwise, one at a time;
        // FitnessGaming.photos must hold at least that many entries.
        int length = GameConfig.usegif ? 2 : 3;
        for (int i = 0; i < length; i++)
        {
            yield return StartCoroutine(waterMarkPhoto(FitnessGaming.instance.photos[i].texture, i));
        }
    }

    /// <summary>
    /// Each photo is placed in waterImage and the caption is set, then waterCamera renders the
    /// whole watermark layout into a screen-sized render texture after two end-of-frame waits.
    /// </summary>
    IEnumerator waterMarkPhoto(Texture tex, int i)
    {
        RenderTexture markedPhoto = new RenderTexture(Screen.width, Screen.height, 16);
        if (!markedPhoto.IsCreated())
        {
            markedPhoto.Create();
        }
        markedPhoto.DiscardContents();

        waterImage.texture = tex;
        yield return new WaitForSeconds(0.1f);
        FitnessGameInformation.GameResult_RankLevel rankLevel = FitnessGameInformation.GetRank(FitnessResultUi.score);

        DownloadableGame g = GameManager.GetGameInfo(Loading.loadGameCode);
        string gameName = g.name;
        System.DateTime t = System.DateTime.Now;
        waterText.text = string.Format("运动吧认证：{0}  {1:d}年{2:d}月{3:d}日  成绩：{4}", gameName, t.Year, t.Month, t.Day, rankLevel.levelName + rankLevel.plusName);
        waterCamera.targetTexture = markedPhoto;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        waterCamera.Render();
        waterCamera.targetTexture = null;
        // The button selection and the GIF toggle both start out as GameConfig.enableUpload.
        SetPhotoButton(FitnessResultUi.photos[i], markedPhoto, GameConfig.enableUpload);
    }

    void SetPhotoButton(ResultPhotoButton btn, Texture tex, bool sel)
    {
        btn.photo.texture = tex;
        btn.select.isOn = sel;
        // btn.texture is the source that doCommit later shrinks and uploads.
        btn.texture = tex;

        FitnessResultUi.gifUpload.isOn = sel;
    }

    IEnumerator doCommit()
    {
        FitnessResultUi.SetCommitText("上传中");
        string tokens = BrarezaSetting.currUser.token;
        string gameName = "breakspeed";
        string evtID = string.Empty;
        int gameTime = Loading.mGametime;

        DownloadableGame g = GameManager.GetGameInfo(Loading.loadGameCode);
        gameName = g.code;

        yield return Resources.UnloadUnusedAssets();

        System.DateTime t = System.DateTime.Now;

        string prefix = "AM";

        int i = t.Hour;
        if (i == 0)
        {
            i = 12;
            prefix = "AM";
        }
        else if (i == 12)
        {
            prefix = "PM";
        }
        else if (i > 12)
        {
            i -= 12;
            prefix = "PM";
        }

        string now = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2} {6}", t.Year, t.Month, t.Day, i, t.Minute, t.Second, prefix);
        Debug.Log(now);

        GameResult r = new GameResult
        {
            user = BrarezaSetting.currUser.username,
            playDateTime = now,
            gameName = gameName,
            gameTime = gameTime,
            gameScore = FitnessResultUi.score,
            calorie = FitnessResultUi.calorie,
            key = now,
            isWatchVideo = false,
            token = tokens,
            eventID = evtID,
            sign = ResultCommiter.signParam(FitnessResultUi.score.ToString(), gameTime.ToString(), FitnessResultUi.calorie.ToString(), now, now, gameName, tokens),
        };

        if (GameConfig.usegif && GameConfig.enableUseGif && FitnessResultUi.gifUpload.isOn)
        {//允许gif 允许使用gif 点选了gif 发送gif
            // The GIF is added before any photo, so when it is sent it always fills the first
            // photoString slot.
            byte[] bytesData = System.IO.File.ReadAllBytes(UnityEngine.Application.persistentDataPath + "/GifCapture.gif");
            string gifStr = System.Convert.ToBase64String(bytesData);
            r.photoString.Add(gifStr);
            Debug.Log("UploadGif");
        }

        Texture2D bTex = null;
        int photoWidth;
        if (Loading.nextLevel == "Exercise")
        {
            photoWidth = 427;
        }
        else
        {
            photoWidth = 320;
        }
        // Each selected photo is shrunk to photoWidth x 240 (427 x 240 in Exercise, 320 x 240
        // otherwise) by blitting it into tmp. It is then read back into one reused Texture2D,
        // PNG-encoded, and stored on the button as base64.
        RenderTexture tmp = new RenderTexture(photoWidth, 240, 16, RenderTextureFormat.ARGB32);
        for (int j = 0; j < FitnessResultUi.photos.Length; j++)
        {
            ResultPhotoButton p = FitnessResultUi.photos[j];
            if (p.select.isOn)
            {
                tmp.DiscardContents();
                Graphics.SetRenderTarget(tmp);
                Graphics.Blit(p.texture, tmp);

                if (bTex == null)
                {
                    bTex = new Texture2D(tmp.width, tmp.height, TextureFormat.RGB24, false);
                }

                bTex.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
                bTex.Apply();

                Graphics.SetRenderTarget(null);

                byte[] myByte = bTex.EncodeToPNG();
                p.encodeStr = Convert.ToBase64String(myByte);

                // Caps the upload at three entries in total: with the GIF added first, at most two
                // photos follow; without it, up to three.
                if (r.photoString.Count < 3)
                {
                    r.photoString.Add(p.encodeStr);
                }

            }
        }

        // Both temporaries are destroyed once all photos are encoded; the encoded strings remain
        // on the buttons and in r.
        Destroy(bTex);
        Destroy(tmp);

        yield return new WaitForEndOfFrame();

        ResultCommiter.instance.AddResult(r);
        Loading.LoadLevel("Main");
    }

    public void Commit()
    {
        TortaLinManager.instance.webCamera.currentState = TortaLinCamera.State.NC_CLOSE;
        GameQueue.Clear();
        // The commit button is made non-interactable before the coroutine starts, so a second
        // click cannot queue a second result.
        FitnessResultUi.commitButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
        StartCoroutine(doCommit());
    }

    /// <summary>
    /// Scales perfectCalorie by score / 10000: score 5000 with perfectCalorie 300 gives 0.5 * 300 =
    /// 150; a game with no info gives 0.
    /// </summary>
    private int getCalorie(string name, int score)
    {
        Loading.FitnessGameInfo g = Loading.GetGameInfo(name);
        if (g != null)
        {
            float percent = (float)score / 10000;
            return Mathf.FloorToInt(percent * g.perfectCalorie);
        }
        return 0;
    }

    /// <summary>
    /// Shows the rank for the final score in the result UI's rank row, dated today in convertDate's
    /// dotted form.
    /// </summary>
    void setRanking(int score)
    {
        FitnessGameInformation.GameResult_RankLevel rankLevel = FitnessGameInformation.GetRank(score);

        string rankStr = rankLevel.levelName + rankLevel.plusName;

        DateTime currentDate = DateTime.Now;
        string dateStr = string.Format("{0:D}年{1:D}月{2:D}日", currentDate.Year, currentDate.Month, currentDate.Day);

        FitnessResultUi.SetHistory(3, true, convertDate(currentDate), rankLevel.levelName, rankLevel.plusName);
    }

    /// <summary>
    /// Zero-pads the month and day, giving year.MM.dd with a four-digit year.
    /// </summary>
    private string convertDate(DateTime date)
    {
        return string.Format("{0:D4}.{1:D2}.{2:D2}", date.Year, date.Month, date.Day);
    }
}

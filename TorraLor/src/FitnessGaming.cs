/*
 * Runs the in-game phase of a fitness game. Each frame OnUpdate advances currTime and shows the
 * elapsed or remaining time. It also starts the GIF recorder at 10 seconds, takes timed
 * screenshots at 15, 25 and 30 seconds, and calls GameEnd once gameTime is reached. Screenshots
 * are FitnessCapturePhoto objects kept in photos: TakeScreenShot returns one at once, and the
 * CaptureByRect coroutine fills its texture at the end of the frame. Other states read currTime
 * and photos through the static instance. GameEnd hands control on by sending the Result event to
 * FitnessGameLogical.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FitnessGaming : LogicalFlowAction
{
    public GameObject mainUI;
    public GameObject GifCamera;
    public float gameTime;
    public float currTime;

    [System.Serializable]
    public class FitnessCapturePhoto
    {
        public Texture texture;
        public bool used;

        public FitnessCapturePhoto()
        {
        }

        /// <summary>
        /// Makes a render texture half the screen size on each axis, e.g. 960x540 on a 1920x1080
        /// screen, and clears it to transparent black so it has defined contents before any capture
        /// replaces it.
        /// </summary>
        public FitnessCapturePhoto(int i)
        {
            RenderTexture rt = new RenderTexture(Screen.width >> 1, Screen.height >> 1, 16, RenderTextureFormat.ARGB32);
            rt.Create();
            rt.DiscardContents();
            Graphics.SetRenderTarget(rt);
            GL.Clear(true, true, new Color(0, 0, 0, 0));
            Graphics.SetRenderTarget(null);
            texture = rt;
        }

        /// <summary>
        /// CaptureByRect calls this before storing a new texture, so a photo that is captured again
        /// frees its previous texture.
        /// </summary>
        public void Release()
        {
            Destroy(texture);
            texture = null;
        }
    }

    public static FitnessGaming instance = null;
    /// <summary>
    /// Unity constructs the component through this constructor, so instance points at the most
    /// recently constructed FitnessGaming until OnDestroy clears it.
    /// </summary>
    private FitnessGaming()
    {
        instance = this;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        if (mainUI)
        {
            mainUI.SetActive(showMainUI);
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public bool showMainUI = true;
    public QUARORIO_GAME1.uiControl.TimingType timeType = QUARORIO_GAME1.uiControl.TimingType.countdown;
    public static bool disableESC;
    public List<FitnessCapturePhoto> photos = new List<FitnessCapturePhoto>();
    private bool isGifBack;
    public LevelUp levelUp;
    public ScoreUI scoreUI;
    public TimeUI timeUI;
    public LevelUI levelUI;
    public UnityEngine.UI.Slider progress;
    private IEnumerator TweenColorIE;
    public GameObject topUI;
    private void Start()
    {
    }

    private void OnDestroy()
    {
        instance = null;
        foreach (FitnessCapturePhoto p in photos)
        {
            p.Release();
        }
        TortaLinManager.instance.webCamera.currentState = TortaLinCamera.State.NC_CLOSE;
    }

    // Update is called once per frame
    public override void OnUpdate()
    {
        //判断ESC（暂停键）是否按下
        if (!disableESC && Input.GetKeyDown(KeyCode.Escape) && UICamera.IsCurrentDialog(null))
        {
            FitnessGameLogical.instance.Pause();
        }
        // E ends the game in every build, not only in debug builds.
        if (Input.GetKeyDown(KeyCode.E))
        {
            GameEnd();
        }
        // Debug-only shortcuts: 7, 8 and 9 run the game at 10, 50 and 100 times speed, 0 restores
        // normal speed, and C takes a manual screenshot.
        if (Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                ScreenShot();
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                Time.timeScale = 10;
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                Time.timeScale = 50;
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                Time.timeScale = 100;
            }
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                Time.timeScale = 1;
            }
        }
        currTime += Time.deltaTime;

        // Example: in countdown mode with gameTime 180 and currTime 65.3, t = 114, shown as 1 min
        // 54 sec; in count-up mode t is the truncated elapsed time.
        int t = (int)currTime;
        if (timeType == QUARORIO_GAME1.uiControl.TimingType.countdown)
        {
            t = (int)(gameTime - currTime);
        }
        int min = t / 60;
        int sec = t % 60;

        timeUI.SetTime(min, sec);
        // The flag makes the GIF recorder start once, on the first frame at or after 10 seconds.
        if (currTime >= 10 && !isGifBack)
        {
            GifCamera.GetComponent<Record>().Start();
            isGifBack = true;
        }
        // The thresholds are checked one after another, so a frame that jumps from 14 to 31
        // seconds adds all three photos at once; the count checks stop any threshold from adding a
        // second time.
        if (currTime >= 15 && photos.Count < 1)
        {
            photos.Add(TakeScreenShot(null));
        }
        if (currTime >= 25 && photos.Count < 2)
        {
            photos.Add(TakeScreenShot(null));
        }
        if (currTime >= 30 && photos.Count < 3)
        {
            photos.Add(TakeScreenShot(null));
        }

        // When the next level is Exercise, reaching gameTime does not end the game here, and the
        // timer keeps running.
        if (currTime >= gameTime)
        {
            if (Loading.nextLevel == "Exercise")
            {
                return;
            }
            GameEnd();
        }
    }

    public void GameEnd()
    {
        Debug.Log("GameEnd");
        TortaLinManager.instance.webCamera.currentState = TortaLinCamera.State.NC_CLOSE;
        FitnessGameLogical.instance.SendFSMEvent("Result");
    }

    public void ShowLevelUp(int level)
    {
        SetLevel(level);
        levelUp.ShowLevelUp(level);
    }

    public void SetScore(int score, bool tween)
    {
        scoreUI.ShowScore(score, tween);
    }

    public void SetGameTime(float time, QUARORIO_GAME1.uiControl.TimingType type)
    {
        gameTime = time;
        timeType = type;
    }

    public void SetLevel(int level)
    {
        levelUI.SetLevel(level);
    }

    /// <summary>
    /// Any running fade is stopped first so two fades never compete for the fill colour; the fill
    /// turns red over 0.5 s, then back to white over another 0.5 s.
    /// </summary>
    public void TweenRedBackground()
    {
        if (TweenColorIE != null)
        {
            StopCoroutine(TweenColorIE);
        }
        TweenColorIE = TweenColor();
        StartCoroutine(TweenColorIE);
    }

    System.Collections.IEnumerator TweenColor()
    {
        progress.fillRect.transform.GetComponent<UnityEngine.UI.Image>().CrossFadeColor(Color.red, 0.5f, false, false);
        yield return new WaitForSeconds(0.5f);
        progress.fillRect.transform.GetComponent<UnityEngine.UI.Image>().CrossFadeColor(Color.white, 0.5f, false, false);
        TweenColorIE = null;
    }

    public void ClearProgressBar()
    {
        progress.value = 0;
    }

    public void TweenProgressBar(float f)
    {
        TweenProgressBar(f, 1);
    }

    public void TweenProgressBar(float f, float t)
    {
        progress.value = f;
    }

    public void ShowTopUI()
    {
        topUI.SetActive(true);
    }

    int photoNum = 0;
    int photoCount = 0;
    /// <summary>
    /// The first call, if more than 30 seconds remain, starts the GIF recorder instead of taking a
    /// photo; photoNum then keeps that branch from running again.
    /// </summary>
    public void ScreenShot()
    {
        if (photoNum == 0 && gameTime - currTime > 30)
        {
            GifCamera.GetComponent<Record>().Start();
            photoNum++;
        }
        else { 
            StartCoroutine(DoScreenShot());
        }
    }

    /// <summary>
    /// Keeps the list capped: with three photos, or two while GIF use is on, the oldest photo is
    /// taken out, captured again and appended at the end, so the list keeps its size and its
    /// oldest-first order.
    /// </summary>
    IEnumerator DoScreenShot()
    {
        FitnessCapturePhoto p = null;
        if (photos.Count == 3 ||
            (photos.Count == 2 && GameConfig.usegif && GameConfig.enableUseGif))
        {
            p = photos[0];
            photos.RemoveAt(0);
        }

        p = TakeScreenShot(p);
        photos.Add(p);

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// The returned photo keeps its old texture, or none if it is new, until CaptureByRect finishes
    /// at the end of the frame.
    /// </summary>
    public FitnessCapturePhoto TakeScreenShot(FitnessCapturePhoto p)
    {
        FitnessCapturePhoto ret = p;
        if (ret == null)
        {
            ret = new FitnessCapturePhoto();
        }
        int i = 0;
        // i numbers the shots 0, 1, 2, 0, ... for the log.
        i = photoCount % 3;
        photoCount++;
        StartCoroutine(CaptureByRect(ret, i));
        ret.used = true;
        return ret;
    }
    /// <summary>
    /// The rectangle is centred. Outside Exercise it is screen-height tall and 1.333 times that
    /// wide, e.g. 1439.64 wide starting 240.18 in on a 1920x1080 screen. In Exercise it is
    /// screen-width wide and 0.5625 times that tall, centred vertically.
    /// </summary>
    IEnumerator CaptureByRect(FitnessCapturePhoto p, int i)
    {
        float rectRow;
        float rectColumn;
        float defuectWidth;
        float defuectHigh;

        if (Loading.nextLevel != "Exercise")
        {
            //获取横竖屏的宽高
            defuectWidth = Screen.height * 1.333f;
            rectColumn = (Screen.width - defuectWidth) / 2;
            defuectHigh = Screen.height;
            rectRow = 0f;
        }
        //竖屏的设置------------
        else
        {
            rectColumn = 0f;
            defuectWidth = Screen.width;
            defuectHigh = Screen.width * 0.5625f;
            rectRow = (Screen.height - defuectHigh) / 2f;
        }

        Rect mRect = new Rect(rectColumn, rectRow, defuectWidth, defuectHigh);
        // ReadPixels has to run after the frame has rendered, so the capture waits for the end of
        // the frame; afterwards the texture size is recomputed with the same formulas as the
        // rectangle.
        yield return new WaitForEndOfFrame();

        //重新计算
        float heightFloat = 0;
        float widthFloat;
        if (Loading.nextLevel == "Exercise")
        {
            widthFloat = Screen.width;
            heightFloat = widthFloat * 0.5625f;
        }
        else
        {
            widthFloat = Screen.height * 1.333f;
            heightFloat = Screen.height;
        }

        Texture2D mTexture = new Texture2D((int)widthFloat, (int)heightFloat, TextureFormat.RGB24, false);
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();
        // The texture goes into the photo just taken, wherever the list has moved it; its
        // previous texture is released.
        p.Release();
        p.texture = mTexture;
        Debug.Log("ScreenShot" + i);
    }
}

/*
 * Runs the left-hand calibration step of a flow. On entry it checks for a webcam and whether the
 * game is paid: if either check fails it shows the purchase panel and waits for its start or back
 * event, otherwise it starts the camera at once. Every update fills a ring while the webcam
 * reports motion in one fixed rectangle and drains it after a short grace period. A full ring
 * calls GoNext. Static flags set here are read and cleared by AdjustRight and by ReadytoStart.
 */
using UnityEngine;
using QUARORIO_EXERCISE;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AdjustLeft : LogicalFlowAction
{
    public GameObject circle;
    public GameObject mainUI;
    /// <summary>
    /// Static, so the value set here is shared with every instance and with AdjustRight, which
    /// reads and clears useMainUIElementsInGame when its own ring completes.
    /// </summary>
    public static bool disableMainUIElements = false;
    public static bool useMainUIElementsInGame = false;
    public Image peopleAniLeftHand;
    public Image peopleAniRightHand;
    public GameObject levelup;
    public GameObject right;
    /// <summary>
    /// One-shot switch: ReadytoStart shows the camera image on cameraTexture only while this is
    /// true, then sets it back to false.
    /// </summary>
    public static bool useCameraTexture = false;
    public UITexture cameraTexture;
    public Image BackGroundImage;
    public Sprite[] bgImages;
    /// <summary>
    /// Screen rectangle copied into the camera's first shake area in ReadytoStart. AdjustRight
    /// later writes its own rectangle into the same slot.
    /// </summary>
    public Rect  leftShakeArea = new Rect(110, 125, 74, 74);

    /// <summary>
    /// Seconds of continuous motion needed to fill the ring from empty. failTime is how long motion
    /// may stop before the ring starts draining. delta holds the fill direction, +1 or -1.
    /// </summary>
    public float fillTime = 2f;
    public float failTime = 0.2f;
    private float delta = 1f;

    public PurchaseUI purchaseUI;
    bool noCam = false;
    bool Paid = false;

    public GameObject CircleParticle2;


    public int shakeValue = 3;
    public Image circleCircle;
    public Transform arrow;
    public float circleAmount = 0f;
    private float currFailTime = 0f;

    public GameObject CommonGUI;

    public override void OnEnter()
    {
        base.OnEnter();
        // The game counts as having no camera when the device list is empty.
        noCam = WebCamTexture.devices.Length == 0;
        Paid = GameManager.IsGamePaid(Loading.loadGameCode);


        // Unpaid or camera-less sessions go through the purchase panel. Its OnStartGame event is
        // what later calls ReadytoStart in that case.
        if ( (noCam || !Paid) )
        {
            purchaseUI.OnBackTolobby += BackToLobby;
            purchaseUI.OnStartGame += ReadytoStart;

            purchaseUI.gameObject.SetActive(true);
            purchaseUI.SetNoCameraPaidValue(noCam, Paid);
        }

        // Selects the background whose index matches the current game's entry in the name table,
        // so bgImages must have at least that many sprites. The loop does not break, so if a name
        // appears twice the later entry wins.
        for (int gameIndex = 0; gameIndex < Loading.gGameNameTbl.Length; gameIndex++)
        {
            if (Loading.gGameNameTbl[gameIndex].gameName == Loading.gameName)
            {
                if (BackGroundImage)
                {
                    BackGroundImage.sprite = bgImages[gameIndex];
                }
            } 
        }

        // When the game is paid and a camera exists, the purchase panel is skipped and setup
        // starts right away.
        if (Paid && !noCam)
        {
            ReadytoStart();
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        // While a pause is in progress, the hand hints are left as they are so the step looks
        // unchanged after resuming.
        if (FitnessGameLogical.instance.isDoPauseNow)
        {
            return;
        }
        peopleAniLeftHand.enabled = false;
        peopleAniRightHand.enabled = true;
    }

    void ReadytoStart()
    {
        // Requires a CanvasScaler on the purchase panel's parent. The value becomes 1 only when it
        // is currently 0.
        if (purchaseUI.transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight == 0f)
            purchaseUI.transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        CameraPos();
        right.SetActive(false);
        circle.SetActive(true);
        mainUI.SetActive(true);
        levelup.SetActive(false);
        disableMainUIElements = false;

        TortaLinCamera cam = TortaLinManager.instance.webCamera;
        // Clearing the list and adding a single area makes index 0 the left rectangle, which is
        // the index OnUpdate reads.
        cam.shakeAreas.Clear();
        cam.shakeAreas.Add(new TortaLinCamera.ShakeArea());
        cam.shakeAreas[0].position = leftShakeArea;
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // On macOS the Kinect is used as the webcam whenever at least one Kinect is reported.
            cam.useKinectAsWebCamera = TortaLinManager.instance.kinect.count > 0;
            Debug.Log("useKinectAsWebCamera = " + cam.useKinectAsWebCamera);
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            cam.isMirror = true;
        }
        cam.useFrontCamera = true;
        // Setting the state to NC_OPEN is what opens the camera. The plane named WebCamera, if it
        // exists, is then given the camera's material.
        cam.currentState = TortaLinCamera.State.NC_OPEN;
        GameObject cameraPlane = GameObject.Find("WebCamera");
        if (cameraPlane)
        {
            cameraPlane.GetComponent<Renderer>().enabled = true;
            cameraPlane.GetComponent<Renderer>().material = cam.cameraMaterial;
        }

        // For the Exercise level the camera is also initialised on Exercise_UI. That object must
        // exist, because Find returns null and the next line would then throw.
        if (Loading.nextLevel == "Exercise")
        {
            GameObject exe = GameObject.Find("Exercise_UI");
            Exercise_Control exc = exe.GetComponent<Exercise_Control>();
            exc.initCam();
        }

        if (useCameraTexture)
        {
            cameraTexture.mainTexture = cam.cameraTexture;
            cameraTexture.enabled = true;
            useCameraTexture = false;
        }

        peopleAniLeftHand.enabled = true;
        peopleAniRightHand.enabled = false;
    }

    //Set canvas matchWidthOrHeight be 1 and back to Main Scene
    void BackToLobby()
    {
        purchaseUI.transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        SceneManager.LoadScene("Main");
    }

    public override void OnUpdate()
    {
        // Escape returns to Main when the purchase gate applied, and otherwise asks the game to
        // pause.
        if ( Input.GetKeyDown(KeyCode.Escape) )
        {
            if (noCam || !Paid)
            {
                Loading.LoadLevel("Main");
            }
            else
            {
                FitnessGameLogical.instance.Pause();
            }
        }

        // The list is empty until ReadytoStart runs, so nothing fills while the purchase panel is
        // up.
        if (TortaLinManager.instance.webCamera.shakeAreas.Count == 0)
            return;
        // Motion above shakeValue fills the ring and resets the grace timer. Once the timer
        // reaches zero without motion, the ring drains.
        if (TortaLinManager.instance.webCamera.shakeAreas[0].shake > shakeValue)
        {
            delta = 1f;
            currFailTime = failTime;

        }
        else
        {
            if (currFailTime <= 0)
            {
                delta = -1f;
            }
            else
            {
                currFailTime -= Time.deltaTime;
            }
        }
        // Example: with fillTime 2 and a 0.02 s frame, each frame adds 0.01, so 100 frames of
        // motion (2 seconds) fill the ring.
        circleAmount += Time.deltaTime * (1 / fillTime) * delta;


        // When TortaLinCamera.disable is set, the step advances without motion. The particle plays
        // only when the ring really filled.
        if (circleAmount >= 1f || TortaLinCamera.disable)
        {
            if (circleAmount >= 1f)
            {
                Transform p = Instantiate(CircleParticle2).transform;
                p.position = circleCircle.transform.position;
                p.gameObject.SetActive(true);
            }

            GoNext();
        }

        // The clamp comes after the completion test, so an overshoot past 1 still triggers it, and
        // the fill never drops below 0.
        circleAmount = Mathf.Clamp01(circleAmount);
        circleCircle.fillAmount = circleAmount;
        float rr = 33.9f;
        // Places the arrow on a circle of radius 33.9, clockwise from the top. Example: fill 0.25
        // gives angle π/2, position (33.9, 0) and a rotation of 180 − 90 = 90 degrees.
        float ax = rr * Mathf.Sin(circleCircle.fillAmount * 1 * Mathf.PI * 2);
        float ay = rr * Mathf.Cos(circleCircle.fillAmount * 1 * Mathf.PI * 2);

        arrow.localPosition = new Vector3(ax, ay, 0);
        arrow.localEulerAngles = new Vector3(0, 0, 180 - (circleCircle.fillAmount * 1 * Mathf.PI * 2 * Mathf.Rad2Deg));
    }
    void CameraPos()
    {
        // Moves or rotates the shared GUI according to the game name. The named cases change only
        // position or only rotation, while the default resets both.
        if (CommonGUI)
        {
            switch (Loading.fitnessGameName)
            {
                case "equilibrium":
                    CommonGUI.transform.eulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
                    break;
                case "sidewinder":
                    CommonGUI.transform.position = new Vector3(0, 20, 0);
                    break;
                case "hitcon":
                    CommonGUI.transform.position = new Vector3(0, 20, 0);
                    break;
                case "energyflow":
                    CommonGUI.transform.eulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
                    break;
                default:
                    CommonGUI.transform.position = new Vector3(0, 0, 0);
                    CommonGUI.transform.eulerAngles = new Vector3(0, 0, 0);
                    break;
            }
        }
    }
}

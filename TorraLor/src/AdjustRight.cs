/*
 * Runs the right-hand calibration step that follows the left one. It reuses the camera's first
 * shake area with a rectangle on the other side and fills a ring the same way, with the arrow
 * mirrored. On completion it plays a particle once and calls GoNext 0.75 seconds later.
 * FitnessGameLogical forwards the show, hide and end calls for the right-hand hint to this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustRight : LogicalFlowAction
{
    public GameObject circle;
    public GameObject mainUI;
    public Image peopleAniLeftHand;
    public Image peopleAniRightHand;
    /// <summary>
    /// Static target and method name set outside this class. endDisappearRight sends the message
    /// once and then clears both.
    /// </summary>
    public static GameObject adjustEndEventTarget;
    public static string message;
    public GameObject CircleParticle2;
    public UITexture cameraTexture;
    public Image right;


    public int shakeValue = 3;
    public Image circleCircle;
    public Transform arrow;
    public float circleAmount = 0f;
    private float currFailTime = 0f;
    private Rect rightShakeArea = new Rect(410, 125, 74, 74);

    public float fillTime = 2f;
    public float failTime = 0.2f;
    private float delta = 1f;
    /// <summary>
    /// Set by fireFinishParticle so completion runs only once while the ring stays full. Nothing in
    /// this class sets it back to false.
    /// </summary>
    bool isFire = false;

    public override void OnEnter()
    {
        base.OnEnter();
        circle.SetActive(true);
        mainUI.SetActive(true);
        right.gameObject.SetActive(true);
        TortaLinCamera cam = TortaLinManager.instance.webCamera;
        // Adds an area only when none exists, then overwrites slot 0's rectangle. OnUpdate reads
        // index 0 without a check, so it relies on this step.
        if (cam.shakeAreas.Count == 0)
        {
            cam.shakeAreas.Add(new TortaLinCamera.ShakeArea());
        }
        cam.shakeAreas[0].position = rightShakeArea;

        peopleAniLeftHand.enabled = false;
        peopleAniRightHand.enabled = true;
    }
    public override void OnExit()
    {
        base.OnExit();
        if (FitnessGameLogical.instance.isDoPauseNow)
        {
            return;
        }
    }
    public void updateRight()
    {
        right.gameObject.SetActive(true);
        right.raycastTarget = true;
    }
    public void disappearRight()
    {
        right.raycastTarget = false;
    }
    public void endDisappearRight()
    {
        peopleAniLeftHand.enabled = false;
        peopleAniRightHand.enabled = false;
        circle.SetActive(false);
        // Without a target, the hints and ring are still hidden, but no message is sent.
        if (adjustEndEventTarget)
        {
            adjustEndEventTarget.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            adjustEndEventTarget = null;
            message = string.Empty;
        }
        cameraTexture.enabled = false;
    }

    public override void OnUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            FitnessGameLogical.instance.Pause();
        }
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

        // Same timing as the left step: with fillTime 2 and continuous motion, the ring fills in 2
        // seconds.
        circleAmount += Time.deltaTime * (1 / fillTime) * delta;

        if (circleAmount >= 1f || TortaLinCamera.disable)
        {
            if (isFire == false)
                fireFinishParticle();
        }

        circleAmount = Mathf.Clamp01(circleAmount);
        circleCircle.fillAmount = circleAmount;
        float rr = 33.9f;
        // The negated x mirrors the left arrow so it moves counter-clockwise. Example: fill 0.25
        // gives (−33.9, 0) and a rotation of 180 + 90 = 270 degrees.
        float ax = -rr * Mathf.Sin(circleCircle.fillAmount * 1 * Mathf.PI * 2);
        float ay = rr * Mathf.Cos(circleCircle.fillAmount * 1 * Mathf.PI * 2);

        arrow.localPosition = new Vector3(ax, ay, 0);
        arrow.localEulerAngles = new Vector3(0, 0, 180 + (circleCircle.fillAmount * 1 * Mathf.PI * 2 * Mathf.Rad2Deg));
    }
    void fireFinishParticle()
    {
        Debug.Log("FinishRight");
        isFire = true;
        Transform p = Instantiate(CircleParticle2).transform;
        p.position = circleCircle.transform.position;
        p.gameObject.SetActive(true);
        // The top UI is shown only if the left step asked for it, and the flag is cleared either
        // way.
        if (AdjustLeft.useMainUIElementsInGame)
        {
            FitnessGaming.instance.ShowTopUI();
        }
        AdjustLeft.useMainUIElementsInGame = false;
        // The delay leaves time for the particle before the flow moves on. Invoke finds GoNext by
        // name.
        Invoke("GoNext", 0.75f);
    }
}

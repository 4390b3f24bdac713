/*
 * Scores a player's movement, seen through a native camera, against a prerecorded record of
 * key-frame bit images, and grades timed MotionSegments. Init opens the camera and allocates the
 * debug textures and the 40x30 bit matrices. StartDetect loads the record and resets every
 * segment's statistics. UpdateMotion, called each frame with the playback time, does three things:
 * it moves through key frames, keeps the best similarity seen during each key frame, and adds it
 * to the segment containing that time. When time leaves a segment, the segment is graded.
 * Similarity compares the bounding box of camera movement with the recorded one. Pause closes and
 * reopens the camera, and Fini closes it and frees every native buffer.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using BitMat = NativeCamera.BitMat;
using ImageArray = NativeCamera.ImageArray;
using Size = NativeCamera.Size;
using Border = NativeCamera.Border;
using Camera = NativeCamera.Camera;

public class MotionDetector : MonoBehaviour
{
    public Texture movieTexture;

    /// <summary>
    /// Kept after Init so OnApplicationPause can reopen the same camera.
    /// </summary>
    private int cameraIndex;

    // visual debug texture
    public Texture2D movementTexture;
    public Texture2D cameraTexture;

    // texture for rec video
    private BitMat rightImage = null;
    private BitMat wrongImage = null;
    private BitMat diffImage = null;
    private BitMat cameraImage = null;

    // saved tmp image for debug texture
    private BitMat tmpRightImage = null;
    private BitMat tmpWrongImage = null;
    private BitMat tmpAllImage = null;
    private BitMat tmpDiffImage = null;

    private ImageArray imageArr;
    private ImageArray loadedImageArr;

    public bool showRecordFrameTex = false;
    public Texture2D recTex;

    /// <summary>
    /// Grid size of every bit matrix and of movementTexture; its 1200 cells are the base for all
    /// movement percentages.
    /// </summary>
    private Size imageSize = new Size(40, 30);
    /// <summary>
    /// Requested capture size; Init replaces it with the size Camera.size reports after opening.
    /// </summary>
    private Size cameraSize = new Size(640, 480);

    /// <summary>
    /// Texture offset and scale that center-crop the camera image to the requested aspect; set in
    /// Init.
    /// </summary>
    public float fixedX;
    public float fixedW;

    public int shadowThick = 2;
    public int shadowBlur = 8;	// shadow to give the test object a detectable border in the camera image
    public int shadowLevel = 4;

    public bool isInit = false;
    public bool openCameraSuccess = false;

    /// <summary>
    /// Ordered list searched by GetFrame; the first segment covering a time wins.
    /// </summary>
    public MotionSegment[] segments;

    [NonSerialized]
    public MotionSegment currRecFrame;

    public System.Action<MotionDetector> onFrameChange;
    public System.Action<MotionDetector, bool> onNeedMotion;
    public System.Action<MotionDetector, bool> onNeedStop;

    /// <summary>
    /// Seconds the matching flag has stayed true; compared with currRecFrame.reminding and zeroed
    /// once the reminder fires.
    /// </summary>
    public float needMotionTime;
    public float needStopTime;

    public int fps = 50, keyFps = 1;
    /// <summary>
    /// Seconds per key frame, 1 / keyFps, set in StartDetect.
    /// </summary>
    private float tick = 1;

    public bool startDetect = false;

    private int index = 0;
    private int keyIndex = 0;

    // #1. start recording position
    private float pos0 = 60.0f;

    private int countVideo = 0;
    /// <summary>
    /// Percent of set cells in the current key frame.
    /// </summary>
    public float videoMovement = 0;

    // #2. compute the cameraMovement for the first time video motion appearce
    public float cameraMovement = 0;
    /// <summary>
    /// Best trackValue (0-100) seen during the current key frame; zeroed at each new key frame.
    /// </summary>
    public float similar = 0;

    /// <summary>
    /// Start time of the next key frame, wrapping to 0 after the last one.
    /// </summary>
    public float nextFrame = 0;

    // key frame rect
    private Border videoBorder;

    // key frame rect per frame
    private BitMat currRecFrameBitMat;

    /// <summary>
    /// When false, the next key-frame change adds no sample, then sets it back to true.
    /// </summary>
    private bool needaddsimilar = true;

    public bool isNeedStop = false;
    public bool isNeedMotion = false;
    public Text debugText;
    public UILabel debugLable;
    /// <summary>
    /// Last processed key-frame index; only a change of index starts the key-frame work in
    /// useRecordJob.
    /// </summary>
    public int gkeyIdx;
    public float gTime;
    public float lastVSimilar = 0;
    public float lastHSimilar = 0;
    public float lastWSimilar = 0;

    public void Init(int camIdx, Material camMat, float webcamAspect, Material recMat, Material camBinMat )
    {
        // Lets OnApplicationPause reopen the camera on resume; Fini clears it.
        isInit = true;   

        showRecordFrameTex = Application.isEditor;
       
        movementTexture = new Texture2D(imageSize.w, imageSize.h, TextureFormat.ARGB32, false, true);

        // A negative index picks the last camera, Camera.count - 1.
        if (camIdx >= 0)
        {
            cameraIndex = camIdx;
        }
        else
        {
            cameraIndex = Camera.count - 1;
        }

		if(GameConfig.camerasize == 1)
            cameraSize = new Size (960, 720);

        // Camera.open returns 0 on success; any other value leaves comparisons off, because
        // useRecordJob checks openCameraSuccess.
        int ret = Camera.open(cameraIndex, cameraSize, true);
        if (ret == 0)
            openCameraSuccess = true;
        else
            openCameraSuccess = false;

		cameraSize = Camera.size;

		Debug.Log ("openCameraSuccess=" + openCameraSuccess + "   size:" + cameraSize.w + "x" + cameraSize.h);

        // Half the capture size in each dimension, e.g. 640x480 gives 320x240.
        Camera.innersize = new Size (cameraSize.w / 2, cameraSize.h / 2);

        // create visual debug texture
        cameraTexture = new Texture2D(cameraSize.w, cameraSize.h, TextureFormat.ARGB32, false, true);
        if (camMat)
        {
            camMat.mainTexture = cameraTexture;
        }

        // compute the scaling we should have for the aspect ratio
        float scaledWidth = cameraSize.h*webcamAspect;

        fixedW = scaledWidth/cameraSize.w;

        fixedX = (1- (scaledWidth/cameraSize.w))*0.5f;

        if (camMat)
        {
            camMat.mainTextureScale = new Vector2(fixedW, 1);
            camMat.mainTextureOffset = new Vector2(fixedX, 0);
        }


        // 16x16 placeholder, resized to the record's frame size in StartDetect.
        recTex = new Texture2D(16, 16, TextureFormat.RGBA32, false, true);
        if (recMat)
        {
            recMat.mainTexture = recTex;
        }

        if (camBinMat)
        {
            camBinMat.mainTexture = movementTexture;
        }

        // visual debug stuff done

        // initialize texture for rec video
        rightImage = new BitMat(imageSize);
        wrongImage = new BitMat(imageSize);
        diffImage = new BitMat(imageSize);
        cameraImage = new BitMat(imageSize);
        tmpRightImage = new BitMat(imageSize);
        tmpWrongImage = new BitMat(imageSize);
        tmpAllImage = new BitMat(imageSize);
        tmpDiffImage = new BitMat(imageSize);
        // initialize done
    }

    public void StartDetect(byte[] record, MotionSegment[] segments)
    {
        // The record supplies the key-frame rate, frame size, frame count and per-frame bit
        // images.
        loadedImageArr = new ImageArray(record);

        // For a record at 10 fps, tick is 0.1 s, so time 2.35 maps to key frame 23.
        keyFps = loadedImageArr.fps;
        tick = 1f / keyFps;
        nextFrame = 0f;

        recTex.Resize(loadedImageArr.w, loadedImageArr.h);
        recTex.Apply();

        // A null list becomes an empty array, so the loops here and in totalSimilar still run.
        if (segments != null)
        {
            this.segments = segments;
        }
        else
        {
            this.segments = new MotionSegment[0];
        }

        // Clears the statistics left by any earlier run.
        for (int i = 0; i < this.segments.Length; i++)
        {
            this.segments[i].valueChanaged = false;
            this.segments[i].totalSimilar = this.segments[i].totalCnt = 0;
        }

        startDetect = true;
    }

    public void EndDetect()
    {
        startDetect = false;
    }

    public bool IsDetecting()
    {
        return startDetect;
    }

    // get current time frame.
    private MotionSegment GetFrame(float time)
    {
        for(int i = 0; i < segments.Length; i++)
        {
            if (segments[i].startTime <= time && segments[i].endTime >= time)
            {
                return segments[i];
            }
        }
        return null;
    }

    // totalSimilar for experience, [0-100]
    public float totalSimilar
    {
        // Averages the per-segment mean (a 0-1 fraction) over segments with at least one sample;
        // segments without samples add 0 and are not counted. Sums of 1.6 over 2 samples and 0.9
        // over 1 sample give (0.8 + 0.9) / 2 * 100 = 85. With no samples the result is 0.
        get
        {
            float similar = 0;
            int effectiveCnt = 0;
            for (int i = 0; i < segments.Length; ++i)
            {
                float currSimilar = 0;
                if (segments[i].totalCnt > 0)
                {
                    currSimilar = segments[i].totalSimilar / segments[i].totalCnt;
                    effectiveCnt++;
                }
                similar += currSimilar;
            }
            if( effectiveCnt == 0)
            {
                effectiveCnt = 1;
            }
            similar /= effectiveCnt;
            similar *= 100;
            return similar;
        }
    }

    /// <summary>
    /// Starts a new key frame. It sets videoMovement from the frame's set cells, e.g. 120 cells *
    /// 100 / 1200 = 10%, and zeroes the camera values, so similar holds the maximum within one key
    /// frame.
    /// </summary>
    private void resetRecordData( float invSize , int keyIdx , BitMat bm) 
    {
        countVideo = bm.count();
        videoMovement = countVideo * invSize;
        cameraMovement = 0f;
        similar = 0f;

        lastWSimilar = 0;
        lastHSimilar = 0;
        lastVSimilar = 0;
    }

    private void useRecordJob(float time , float delta) 
    {
        // compute movement
        int imageSizeTotalCnt = imageSize.w * imageSize.h;
        // Converts a cell count to a percent of the 40x30 grid.
        float invSize = 100f / imageSizeTotalCnt;

        int keyIdx = Mathf.FloorToInt(time / tick);


        // Past the last frame the index drops to 0 rather than wrapping by modulo.
        if (keyIdx >= loadedImageArr.len)
        {
            keyIdx = 0;
        }

        gTime = time;

        bool playedRecVideo = false;

        // save key frame
        if (startDetect && keyIdx != gkeyIdx)
        {
            gkeyIdx = keyIdx;
            currRecFrameBitMat = loadedImageArr.getBitMat(keyIdx);
            videoBorder = currRecFrameBitMat.border();

            if (debugLable)
            {
                // Shows the values of the key frame just finished, before resetRecordData clears
                // them.
                debugLable.text = string.Format("视频动作: {0:0.00}% \t摄像头动作: {1:0.00}% \t 相似性:{2:0.00}% " +
                "\t水平相似性: {3:0.00}%, " +
                "\t垂直相似性: {4:0.00}%, " +
                "\t宽度相似性：{5:0.00}% \n",videoMovement, cameraMovement, similar, 
                    lastHSimilar, lastVSimilar, lastWSimilar );
            }

            // statistic averagy similar
            if (currRecFrame != null)
            {
                // Adds the finished key frame's best similarity as a 0-1 fraction; one sample per
                // key frame.
                if (needaddsimilar)
                {
                    currRecFrame.valueChanaged = true;
                    currRecFrame.totalSimilar += similar / (100);
                    currRecFrame.totalCnt++;
                }
                else
                {
                    needaddsimilar = true;
                }
            }
       
            MotionSegment newFrame = GetFrame(time);
            if (currRecFrame != newFrame && currRecFrame != null)
            {
                // Each threshold rises by 0.05 per unit of the MotionCheck enum's integer value; a
                // value of 2 lifts good 0.75 to 0.85.
                float thresholdRaise = 0;
                if (GameConfig.motionCheck != GameConfig.MotionCheck.None)
                {
                    thresholdRaise = 0.05f * (int)GameConfig.motionCheck;
                }

                // A segment left before any sample was added had only skipped idle frames, each a
                // full match.
                float avgSimilar = currRecFrame.totalCnt > 0 ? currRecFrame.totalSimilar / currRecFrame.totalCnt : 1;
                // The checks run from the highest threshold down, so the first one met sets the
                // grade.
                if(avgSimilar >= currRecFrame.excellent + thresholdRaise)
                {
                    currRecFrame.result = MotionSegment.Result.Excellent;
                }
                else if (avgSimilar >= currRecFrame.good + thresholdRaise)
                {
                    currRecFrame.result = MotionSegment.Result.Good;
                }
                else if (avgSimilar >= currRecFrame.normal + thresholdRaise)
                {
                    currRecFrame.result = MotionSegment.Result.Normal;
                }
                else
                {
                    currRecFrame.result = MotionSegment.Result.Improve;
                }
                
                // Listeners run while currRecFrame is still the segment just graded.
                if(onFrameChange != null)
                {
                    onFrameChange(this);
                }
            }

            // reinit totalSimilar
            if (currRecFrame != newFrame && newFrame != null)
            {
                // Entering a segment restarts its statistics, so passing through it again regrades
                // it from scratch.
                newFrame.totalSimilar = 0;
                newFrame.totalCnt = 0;
                if (BrarezaSetting._debugMotion)
                {
                    Debug.Log(string.Format("======= {0} =======", newFrame.name));
                }
            }

            currRecFrame = newFrame;
            // With 50 frames and tick 0.1, key frame 49 gives 0.1 * 0 = 0.
            nextFrame = (tick) * ((keyIdx + 1) % loadedImageArr.len);
            // Runs after grading, because the sample added above needs the old similar.
            resetRecordData(invSize , keyIdx , currRecFrameBitMat);
            playedRecVideo = true;
        }


        //  need stop/motion reminding
        if(needMotionTime == 0 && onNeedMotion != null)
        {
            onNeedMotion(this, false);
        }
        if(needStopTime == 0 && onNeedStop != null)
        {
            onNeedStop(this, false);
        }
        // The timers here still hold what earlier calls added; this call's delta is added only at
        // the end.
        if (currRecFrame != null && needMotionTime > currRecFrame.reminding)
        {
            needMotionTime = 0;
            if (onNeedMotion != null)
            {
                onNeedMotion(this, true);
            }
        }
        if (currRecFrame != null && needStopTime > currRecFrame.reminding)
        {
            needStopTime = 0;
            if (onNeedStop != null)
            {
                onNeedStop(this, true);
            }
        }



        bool newCameraFrame = false;
        // The camera texture is refreshed even when no detection is running.
        if (openCameraSuccess)
        {
            newCameraFrame = Camera.newFrame;
            if(newCameraFrame)
                Camera.update(cameraTexture);
        }

        // Comparisons need a started detection, an opened camera and an unpaused app.
        if (startDetect && openCameraSuccess && !isPause)
        {
            // save movement image to textur
            if (playedRecVideo || newCameraFrame)
            {
                IntPtr recTexPtr = recTex.GetNativeTexturePtr();
                IntPtr recArrPtr = loadedImageArr.getImage(keyIdx);
                Camera.arrayBit1ToTexture(recTexPtr, imageSize, recArrPtr);

                // draw rect of moving object when playing rec video 
                if(Application.isEditor)
                    videoBorder.draw(recTex, Color.green);
                // record play stuff done

                // because maybe different platform we need process data before compute motion
                Camera.processShakeData();

                // add a simple shadow to give the test object a detectable border in the camera image
                Camera.updateShadow(movementTexture, shadowThick, shadowBlur, shadowLevel);
          
                // The scale is integer division by the 40-pixel grid width: 640 / 40 = 16, and 960
                // / 40 = 24.
                cameraImage.loadTexture(movementTexture, Mathf.FloorToInt(cameraSize.w / movementTexture.width));
                float resultWidthValue = 0, resultHeightValueH = 0, resultHeightValueV = 0;

                int countBackground = cameraImage.count();


                Border border0 = cameraImage.border();


                cameraMovement  = countBackground * invSize;

                if (Application.isEditor)
                    border0.draw(movementTexture, Color.blue);

                if (currRecFrameBitMat!= null)
                {

                    // Without a valid box on both sides, all three scores stay 0, so trackValue is
                    // 0.
                    if (border0.isValid() && videoBorder.isValid())
                    {
                        Border absDiffBorder = Border.absDiff(border0, videoBorder);

                        // Each score is 100 minus a gap given as a percent of the grid side. A top
                        // value of 3 on 30 rows gives V = 90. Left 2 and right 6 on 40 columns
                        // give 5% and 15%, so H = 90.
                        var absDiffTopPercent = absDiffBorder.top * 100f / imageSize.h;
                        var absDiffleftPercent = absDiffBorder.left * 100f / imageSize.w;
                        var absDiffrightPercent = absDiffBorder.right * 100f / imageSize.w;
                        resultWidthValue = Border.absDiffWidth(border0, videoBorder) * 100f / imageSize.w;
                        resultWidthValue = 100 - resultWidthValue;
                        resultHeightValueH = 100 - ((absDiffleftPercent + absDiffrightPercent) / 2);
                        resultHeightValueV = 100 - absDiffTopPercent; ;
                    }
                }

                // trace similar user motion to video
                float trackValue = (resultHeightValueV + resultWidthValue) / 2;
                

                if (GameConfig.motionCheck == GameConfig.MotionCheck.High)
                    trackValue = (resultHeightValueV + resultHeightValueH) / 2;
                if (GameConfig.motionCheck == GameConfig.MotionCheck.Normal)
                    trackValue = (resultHeightValueV + resultWidthValue) / 2;
                if (GameConfig.motionCheck == GameConfig.MotionCheck.Low)
                    trackValue = (resultHeightValueV + resultWidthValue) / 2;

                // store the movement and updated data
                if (trackValue > similar)
                {
                    lastWSimilar = resultWidthValue;
                    lastHSimilar = resultHeightValueH;
                    lastVSimilar = resultHeightValueV;

                    similar = trackValue;
                    cameraMovement = countBackground * invSize;
                    diffImage.copy(tmpDiffImage);
                }

                if (currRecFrame != null)
                {

                    float cameraMove = cameraMovement;
                    // lowThreshold is a movement percent, 1.05 by default.
                    float threshold = currRecFrame != null ? currRecFrame.lowThreshold : 1f;
                    // When both the video and the player are still, the frame counts as a full
                    // match. Outside Low mode the next sample is skipped, so idle key frames add
                    // nothing to the average.
                    if (videoMovement <= threshold && cameraMove <= threshold)
                    {
                        if ((GameConfig.motionCheck == GameConfig.MotionCheck.Low) == false)
                        {
                            needaddsimilar = false;
                        }
                        similar = 100;
                    }

                    // Still video with a moving player asks to stop; moving video with a still
                    // player asks to move. Both flags keep their values until the next comparison.
                    isNeedStop = videoMovement < threshold && cameraMove > threshold;
                    isNeedMotion = videoMovement > threshold && cameraMove < threshold;
                }

            }
        }

        // Timers grow by delta on each call while their flag holds and drop to 0 otherwise.
        if (isNeedStop)
        {
            needStopTime += delta;
        }
        else
        {
            needStopTime = 0;
        }

        if (isNeedMotion)
        {
            needMotionTime += delta;
        }
        else
        {
            needMotionTime = 0;
        }
    }

    // use for editor
    public void UpdateMotion(float time, float delta)
    {
        useRecordJob(time, delta);
    }

    // make sure cemera close when app pause
    private bool isPause;

    void OnApplicationPause(bool pause)
    {
        // isPause stops comparisons while the camera is closed.
        isPause = pause;

        if (pause)
        {
            Camera.close();
        }
        else
        {
            // Reopens only between Init and Fini.
            if (isInit)
            {
                Camera.open(cameraIndex, cameraSize, true);
            }
        }
    }

    /// <summary>
    /// Frees the native matrix and nulls the field through ref, so a second call does nothing.
    /// </summary>
    private void safeReleaseBM(ref BitMat bm) 
    {
        if (bm != null)
        {
            bm.free();
            bm = null;
        }
    }
    public void Fini()
    {
        // Cleared first so a later resume does not reopen the camera.
        isInit = false;
        Camera.close();

        if (loadedImageArr != null)
        {
            loadedImageArr.free();
            loadedImageArr = null;
        }

        this.safeReleaseBM(ref cameraImage);
        this.safeReleaseBM(ref rightImage);
        this.safeReleaseBM(ref wrongImage);
        this.safeReleaseBM(ref diffImage);
        this.safeReleaseBM(ref tmpRightImage);
        this.safeReleaseBM(ref tmpWrongImage);
        this.safeReleaseBM(ref tmpAllImage);
        this.safeReleaseBM(ref tmpDiffImage);
  
        Destroy(movementTexture);
        Destroy(recTex);
        Destroy(cameraTexture);
        cameraTexture = null;
    }

    /// <summary>
    /// Returns the start time of the first segment in array order that has the same group, or 0
    /// when there is none.
    /// </summary>
    public float GetSegmentGroupStart(MotionSegment ms)
    {
        foreach (MotionSegment s in segments)
        {
            if (s.group == ms.group)
            {
                return s.startTime;
            }
        }
        return 0;
    }

    /// <summary>
    /// Clears statistics and result for every segment in the group so it can be graded again.
    /// </summary>
    public void ClearGroup(int group)
    {
        foreach (MotionSegment s in segments)
        {
            if (s.group == group)
            {
                s.totalCnt = 0;
                s.totalSimilar = 0;
                s.result = MotionSegment.Result.NoResult;
            }
        }
    }
}

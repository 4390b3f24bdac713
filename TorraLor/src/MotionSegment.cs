using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable]
public class MotionSegment
{
	/// <summary>
	/// Stored as ints in declaration order; MotionDetector grades only Improve through Excellent
	/// and ClearGroup restores NoResult, while NoMotionCheck is only the overall rank Result gives
	/// when no motion check is done.
	/// </summary>
	public enum Result {
		NoResult = -1,
		Improve = 0,
		Normal = 1,
		Good = 2,
		Excellent = 3,
		NoMotionCheck = 4,
	}
	
	public float startTime;
	public float endTime;
	/// <summary>
	/// Thresholds compare against the segment's average similarity on a 0-1 scale, not the 0-100
	/// percent shown on screen.
	/// </summary>
	public float excellent;
	public float good;
	public float normal;

	// runtime variable: for statistic totoal similar
	public float totalSimilar;
	public int totalCnt;
	/// <summary>
	/// Kept out of serialization; StartDetect clears it and it turns true once a sample is added to
	/// this segment.
	/// </summary>
	[System.NonSerialized]
	public bool valueChanaged = false;

	public int group = 0;
	public string name = string.Empty;
	
	// slider threshold for detect motion
	public float lowThreshold = 1.05f;
	
	// reminding time to stop or continue
	public int reminding = 2;
	

	// path for tutorial video, start from "streamingAssets/video/"
	public string tutorialVideoPath = string.Empty;
	
	// if tutorial video is not set by tutorialPath, then try load video clip from tutorialStart to tutorialEnd
	public float tutorialStart = 0;
	public float tutorialEnd = 0;
	

	public Result result = Result.NoResult;

	public override string ToString ()
	{
		return string.Format ("[MotionSegment  {0}, {1}, {2}, {3}, {4} ]", startTime.ToString(), endTime.ToString(), name, tutorialStart.ToString(), tutorialEnd.ToString());
	}

	// runtime variable: current frame similar
	// return [0-1] similar
	public float currSimilar {
		// Mean of the 0-1 samples added per key frame; zero samples gives 0 rather than dividing
		// by zero.
		get {
			if(totalCnt <= 0)
			{
				return 0;
			}
			return totalSimilar / totalCnt;
		}
	}

	// return [0-100] similar
	public int currSimilarPercent {
		get {
			// Rounds up, so an average of 0.801 gives 81.
			return Mathf.CeilToInt(currSimilar * 100f);
		}
	}


	public Hashtable ToJSON()
    {
        Hashtable t = new Hashtable();
        t["startTime"] = this.startTime;
        t["endTime"] = this.endTime;
        t["name"] = this.name;
        t["excellent"] = this.excellent;
        t["good"] = this.good;
        t["normal"] = this.normal;
        t["lowThreshold"] = this.lowThreshold;
        t["tutorialVideoPath"] = this.tutorialVideoPath;
        t["tutorialStart"] = this.tutorialStart;
        t["tutorialEnd"] = this.tutorialEnd;
        t["group"] = this.group;
        t["reminding"] = this.reminding;
        return t;
    }
	
	public void FromJSON(Hashtable t)
    {
        MyUtility.HashTableWrapper ht = new MyUtility.HashTableWrapper(t);
        // Absent keys fall back to the defaults given here; group defaults to 1 from JSON but the
        // field initializer is 0.
        this.startTime = ht.GetValue<float>("startTime", 0);
        this.endTime = ht.GetValue<float>("endTime", 0);
        this.name = ht.GetValue("name", string.Empty);
        this.excellent = ht.GetValue<float>("excellent", 0);
        this.good = ht.GetValue<float>("good", 0);
        this.normal = ht.GetValue<float>("normal", 0);
        this.lowThreshold = ht.GetValue<float>("lowThreshold", 1.05f);
        this.tutorialVideoPath = ht.GetValue("tutorialVideoPath", string.Empty);
        this.tutorialStart = ht.GetValue<float>("tutorialStart", 0);
        this.tutorialEnd = ht.GetValue<float>("tutorialEnd", 0);
        this.group = ht.GetValue<int>("group", 1);
        this.reminding = ht.GetValue<int>("reminding", 2);
    }

    public static MotionSegment[] LoadFromJSON(string json)
    {
        // Expects a top-level JSON array of objects; any other top level leaves arr null and the
        // loop throws, and a non-object element fails the cast.
        ArrayList arr = JSON.JsonDecode(json) as ArrayList;
        List<MotionSegment> ret = new List<MotionSegment>();
        foreach (Hashtable ht in arr)
        {
            MotionSegment ms = new MotionSegment();
            ms.FromJSON(ht);
            ret.Add(ms);
        }
        return ret.ToArray();
    }
}

/*
 * Shows a tip image and activates the fsm object; Close deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tip : MonoBehaviour 
{
	public enum TipInfo
    {
        NoResult = -1,
        Improve = 0,
        Normal,
        Good,
        Excellent,
        NeedStop,
        NeedMotion,
    };

    public MotionDetector detector;
	public GameObject fsm;
	public RawImage texture;
	public Texture2D[] tex;
	public Texture2D[] FightingTexture2Ds;
	
	public void Show(TipInfo i)
	{
		// Above 90 on detector.totalSimilar the image comes from tex, otherwise from
		// FightingTexture2Ds. Both are indexed by the enum's integer value, so Improve is element
		// 0 and NeedMotion element 5.
		if (detector.totalSimilar>90f)
		{
			texture.texture = tex[(int)i];
		}
		else
		{
			texture.texture = FightingTexture2Ds[(int)i];
		}
		
		fsm.gameObject.SetActive(true);
		
		return;
	}
	
	public void Close()
	{
		fsm.gameObject.SetActive(false);
	}
}

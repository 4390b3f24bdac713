/*
 * Holds the app's settings as static fields that other code reads and changes directly, with enums
 * whose Description attributes carry their display labels. Save writes the settings to PlayerPrefs
 * under fixed keys, storing bools as 1/0 and enums as their int values, then flushes them.
 * currCameraIndex turns the saved camera name into a device index for camera setup.
 */
using System.ComponentModel;
using UnityEngine;

public class GameConfig
{
    public enum GifPhoto
    {
        [Description("照片")]
        photo = 0,
        [Description("视频")]
        gif = 1,
    }

    public enum TurnONOff
    {
        [Description("关闭")]
        close = 0,
        [Description("打开")]
        open = 1,
    }

	public enum Camerasize
	{
		[Description("标清")]
		low=0,
		[Description("高清")]
		high=1,
	}


    /// <summary>
    /// Only Smart has an explicit value, so On and Off get 1 and 2.
    /// </summary>
    public enum TipMode
    {
        [Description("智能")]
        Smart = 0,
        [Description("打开")]
        On,
        [Description("关闭")]
        Off,
    }

    /// <summary>
    /// Values -2..1 are saved as ints and used by Result as an offset (+2) into the full-mark
    /// table.
    /// </summary>
    public enum MotionCheck
    {
        [Description("无")]
        None = -2,
        [Description("粗略")]
        Low = -1,
        [Description("一般")]
        Normal = 0,
        [Description("精准")]
        High = 1,
    }

    /// <summary>
    /// Pause checks for Three before it touches the side video.
    /// </summary>
    public enum ScreenMode
    {
        [Description("单屏")]
        One = 0,
        [Description("双屏")]
        Two = 1,
        [Description("三屏")]
        Three = 2,
    }
	
	
    public static TipMode tipMode = TipMode.Smart;
	public static MotionCheck motionCheck = MotionCheck.Normal;
	public static bool enableUpload = true;
	public static string defaultCamera = string.Empty;
	public static ScreenMode screenMode = ScreenMode.Two;
	public static bool firstRun = true;
	/// <summary>
	/// Stored as a plain int rather than as the Camerasize enum, so Save writes it unchanged.
	/// </summary>
	public static int camerasize =0;
	/// <summary>
	/// Result treats GIF capture as on only when both usegif and enableUseGif are true: it then
	/// takes two photos instead of three and may upload the GIF.
	/// </summary>
	public static bool usegif =true;
	
	public static bool enableSE = true;
	public static bool enableVoice = true;
	public static bool enableBGM = true;
	public static bool enableSaveLesson = true;
	public static bool enableUseGif = true;
	public static bool enableCreateNewUser = true;
	public static bool enableAutoLogin = true;
	public static bool enableKeboard = false;
	public static bool enablePreVoice = true;

    public static void Save()
    {
        // Enums are saved as their ints, so renumbering a member changes what stored values mean;
        // MotionCheck's negative values are saved as negative ints.
        PlayerPrefs.SetInt("tipMode", (int)tipMode);
        PlayerPrefs.SetInt("motionCheck", (int)motionCheck);
        // Bools are saved as 1 for true and 0 for false.
        PlayerPrefs.SetInt("enableUpload", enableUpload? 1 : 0);
        PlayerPrefs.SetString("defaultCamera", defaultCamera);
        PlayerPrefs.SetInt("screenMode", (int)screenMode);
        PlayerPrefs.SetInt("camerasize", camerasize);
        PlayerPrefs.SetInt("usegif", (usegif)?1 : 0);
        PlayerPrefs.SetInt("enableSE", enableSE? 1 : 0);
        PlayerPrefs.SetInt("enableVoice", enableVoice? 1 : 0);
        PlayerPrefs.SetInt("enableBGM", enableBGM? 1 : 0);
        PlayerPrefs.SetInt("enablePreVoice", enablePreVoice? 1 : 0);
        PlayerPrefs.SetInt("enableSaveLesson", enableSaveLesson? 1 : 0);
        PlayerPrefs.SetInt("enableUseGif", enableUseGif? 1 : 0);
		PlayerPrefs.SetInt("enableCreateNewUser", enableCreateNewUser? 1 : 0);
        PlayerPrefs.SetInt("enableAutoLogin", enableAutoLogin? 1 : 0);
        PlayerPrefs.SetInt("enableKeboard", enableKeboard? 1 : 0);
        
        // Saving once marks that the first run is over.
        PlayerPrefs.SetInt("firstRun", 0);
        // This writes the pending PlayerPrefs changes to storage now instead of waiting for the
        // app to quit.
        PlayerPrefs.Save();
        
        Debug.Log("Save GameConfig ===== tipMode=" + tipMode 
			+ " motionCheck=" + motionCheck 
			+ " enableUpload=" + enableUpload
			+ " defaultCamera=" + defaultCamera
			+ " screenMode=" + screenMode 
			+ " enableSE=" + enableSE
			+ " enableVoice=" + enableVoice
			+ " enableBGM=" + enableBGM
			+ "enableAutoLogin=" + enableAutoLogin
			+ "useGif=" + usegif);
    }
    
    /// <summary>
    /// The device index is looked up again through ConfigDialog on every read; Position uses it to
    /// start the motion detector.
    /// </summary>
    public static int currCameraIndex
    {
    	get
    	{
    		// An unknown or empty camera name gives a negative index, which falls back to device
    		// 0.
    		int index = ConfigDialog.getDeviceIndex(defaultCamera);
    		if (index < 0)
    		{
    			index = 0;
    		}
    		return index;
    	}
    }
}

using UnityEngine;

// The settings dialog: one object made on first use (kept across scenes), shown and hidden by the
// lobby and pause screens. Making it reads the settings GameConfig.Save wrote back into GameConfig,
// so the game's entry (LobbyEntry.OnEnter: Hide) loads them before the lobby reads any.
public class ConfigDialog : MonoBehaviour
{
	static ConfigDialog _instance;

	public static ConfigDialog instance {
		get {
			if (_instance == null) {
				Load();
				GameObject go = new GameObject("ConfigDialog");
				Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<ConfigDialog>();
			}
			return _instance;
		}
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public static int getDeviceIndex(string cameraName) {
		WebCamDevice[] devices = WebCamTexture.devices;
		for (int i = 0; i < devices.Length; i++) {
			if (devices[i].name == cameraName) return i;
		}
		return -1;
	}

	// Reads every key GameConfig.Save writes; a missing key keeps the field's default.
	static void Load() {
		GameConfig.tipMode = (GameConfig.TipMode)PlayerPrefs.GetInt("tipMode", (int)GameConfig.tipMode);
		GameConfig.motionCheck = (GameConfig.MotionCheck)PlayerPrefs.GetInt("motionCheck", (int)GameConfig.motionCheck);
		GameConfig.enableUpload = GetBool("enableUpload", GameConfig.enableUpload);
		GameConfig.defaultCamera = PlayerPrefs.GetString("defaultCamera", GameConfig.defaultCamera);
		GameConfig.screenMode = (GameConfig.ScreenMode)PlayerPrefs.GetInt("screenMode", (int)GameConfig.screenMode);
		GameConfig.camerasize = PlayerPrefs.GetInt("camerasize", GameConfig.camerasize);
		GameConfig.usegif = GetBool("usegif", GameConfig.usegif);
		GameConfig.enableSE = GetBool("enableSE", GameConfig.enableSE);
		GameConfig.enableVoice = GetBool("enableVoice", GameConfig.enableVoice);
		GameConfig.enableBGM = GetBool("enableBGM", GameConfig.enableBGM);
		GameConfig.enablePreVoice = GetBool("enablePreVoice", GameConfig.enablePreVoice);
		GameConfig.enableSaveLesson = GetBool("enableSaveLesson", GameConfig.enableSaveLesson);
		GameConfig.enableUseGif = GetBool("enableUseGif", GameConfig.enableUseGif);
		GameConfig.enableCreateNewUser = GetBool("enableCreateNewUser", GameConfig.enableCreateNewUser);
		GameConfig.enableAutoLogin = GetBool("enableAutoLogin", GameConfig.enableAutoLogin);
		GameConfig.enableKeboard = GetBool("enableKeboard", GameConfig.enableKeboard);
		GameConfig.firstRun = GetBool("firstRun", GameConfig.firstRun);
	}

	static bool GetBool(string key, bool def) {
		return PlayerPrefs.GetInt(key, def ? 1 : 0) != 0;
	}
}

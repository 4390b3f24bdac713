using System;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// The settings dialog: one object made on first use (kept across scenes), shown by the lobby and pause
// screens. Making it loads what GameConfig.Save wrote (the game's entry hides it first thing). A row (a
// UILabel named by the key) shows each saved setting but firstRun; up and down choose a row, left, right
// or a click change it; Escape or "close" saves and hides. While shown it is the current UICamera dialog.
public class ConfigDialog : MonoBehaviour
{
	// The GameConfig fields of the rows, named as Save's keys.
	static readonly string[] keys = { "tipMode", "motionCheck", "enableUpload", "defaultCamera", "screenMode", "camerasize",
		"usegif", "enableSE", "enableVoice", "enableBGM", "enablePreVoice", "enableSaveLesson", "enableUseGif",
		"enableCreateNewUser", "enableAutoLogin", "enableKeboard" };

	static ConfigDialog _instance;

	UILabel[] rows;
	int current;

	public static ConfigDialog instance
	{
		get
		{
			if (_instance == null)
			{
				Load();
				GameObject go = new GameObject("ConfigDialog");
				Object.DontDestroyOnLoad(go);
				go.SetActive(false);
				_instance = go.AddComponent<ConfigDialog>();
			}
			return _instance;
		}
	}

	// Runs on the first Show: the rows and the close button.
	void Awake()
	{
		rows = new UILabel[keys.Length];
		for (int i = 0; i < keys.Length; i++)
		{
			rows[i] = Child(keys[i]).AddComponent<UILabel>();
			UIEventListener.Get(rows[i].gameObject).onClick = ClickRow;
		}
		UIEventListener.Get(Child("close")).onClick = delegate { Close(); };
	}

	GameObject Child(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		return go;
	}

	public void Show()
	{
		if (!gameObject.activeSelf)
		{
			UICamera.PushSelection(gameObject);
			gameObject.SetActive(true);
			Select(current);
		}
		Refresh();
	}

	public void Hide()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			UICamera.PopSelection();
		}
	}

	void Close()
	{
		GameConfig.Save();
		Hide();
	}

	// After every Update: the screens below (the lobby's exit prompt) still see it open on the Escape
	// that closes it.
	void LateUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Close();
		}
		else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
		{
			Select(current + (Input.GetKeyDown(KeyCode.UpArrow) ? -1 : 1));
		}
		else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
		{
			Change(current, Input.GetKeyDown(KeyCode.LeftArrow) ? -1 : 1);
		}
	}

	void Select(int row)
	{
		current = Math.Clamp(row, 0, rows.Length - 1);
		UICamera.selectedObject = rows[current].gameObject;
	}

	void ClickRow(GameObject row)
	{
		Select(Array.FindIndex(rows, r => r.gameObject == row));
		Change(current, 1);
	}

	// Moves a setting to its next (step 1) or previous (-1) choice, round the list.
	void Change(int row, int step)
	{
		string[] labels;
		object[] values = Choices(keys[row], out labels);
		if (values.Length == 0)
		{
			return;
		}
		int i = (Index(values, keys[row]) + step + values.Length) % values.Length;
		typeof(GameConfig).GetField(keys[row]).SetValue(null, values[i]);
		Refresh();
	}

	void Refresh()
	{
		for (int i = 0; i < keys.Length; i++)
		{
			string[] labels;
			object[] values = Choices(keys[i], out labels);
			rows[i].text = values.Length > 0 ? labels[Index(values, keys[i])] : string.Empty;
		}
	}

	// The choice a setting holds; an unknown camera name reads as the first, as currCameraIndex does.
	static int Index(object[] values, string key)
	{
		return Math.Max(0, Array.IndexOf(values, typeof(GameConfig).GetField(key).GetValue(null)));
	}

	// A setting's choices and labels: the devices' names for the camera, else the values of its enum (for
	// a bool or int: usegif GifPhoto, camerasize Camerasize, the others TurnONOff) with their Descriptions.
	static object[] Choices(string key, out string[] labels)
	{
		Type t = typeof(GameConfig).GetField(key).FieldType;
		if (t == typeof(string))
		{
			labels = Array.ConvertAll(WebCamTexture.devices, d => d.name);
			return labels;
		}
		Type e = t.IsEnum ? t : key == "usegif" ? typeof(GameConfig.GifPhoto) : t == typeof(int) ? typeof(GameConfig.Camerasize) : typeof(GameConfig.TurnONOff);
		FieldInfo[] choices = e.GetFields(BindingFlags.Public | BindingFlags.Static);
		object[] values = new object[choices.Length];
		labels = new string[choices.Length];
		for (int i = 0; i < choices.Length; i++)
		{
			labels[i] = choices[i].GetCustomAttribute<DescriptionAttribute>().Description;
			values[i] = t.IsEnum ? choices[i].GetValue(null) : Convert.ChangeType(Convert.ToInt32(choices[i].GetValue(null)), t);
		}
		return values;
	}

	public static int getDeviceIndex(string cameraName)
	{
		WebCamDevice[] devices = WebCamTexture.devices;
		for (int i = 0; i < devices.Length; i++)
		{
			if (devices[i].name == cameraName) return i;
		}
		return -1;
	}

	// Reads every key GameConfig.Save writes; a missing key keeps the field's default.
	static void Load()
	{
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

	static bool GetBool(string key, bool def)
	{
		return PlayerPrefs.GetInt(key, def ? 1 : 0) != 0;
	}
}

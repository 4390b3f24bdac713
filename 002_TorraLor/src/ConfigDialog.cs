using System;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// The settings dialog: one object made on first use (kept across scenes), shown and hidden by the
// lobby and pause screens. Making it reads the settings GameConfig.Save wrote back into GameConfig,
// so the game's entry (LobbyEntry.OnEnter: Hide) loads them before the lobby reads any.
// It has a row (a UILabel named after the setting's key) for each setting Save writes but firstRun,
// showing the setting's choice. Up and down choose a row; left and right, or a click on a row, change
// it. Escape or its "close" button saves the settings and hides it. While shown it is the current
// UICamera dialog and its chosen row holds the selection.
public class ConfigDialog : MonoBehaviour
{
	// The GameConfig fields the rows show, named as the keys GameConfig.Save writes.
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

	// Keys are read after every Update of the frame, so the screens under the dialog (the lobby's
	// Escape, which opens the exit prompt when no dialog is open) still see it open on the Escape that
	// closes it.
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

	// The choice a setting holds; a value that is not among them (an unknown or empty camera name)
	// reads as the first, the device GameConfig.currCameraIndex then uses.
	static int Index(object[] values, string key)
	{
		return Math.Max(0, Array.IndexOf(values, typeof(GameConfig).GetField(key).GetValue(null)));
	}

	// A setting's choices in order with their labels: the camera's are the devices' names; an enum
	// setting's are its values, and a bool or int setting's are the numbers of the enum that labels
	// it (usegif: GifPhoto, camerasize: Camerasize, the others: TurnONOff), each with its Description.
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

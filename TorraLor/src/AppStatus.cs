using UnityEngine;

// The busy overlay ("正在加载中" ...): one object made on first use and kept across scenes; shown
// while it is active, with its message.
public class AppStatus : MonoBehaviour
{
	static AppStatus _instance;

	public string message = string.Empty;

	public static AppStatus instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("AppStatus");
				Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<AppStatus>();
				go.SetActive(false);
			}
			return _instance;
		}
	}

	public void Show(string msg)
	{
		message = msg;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}

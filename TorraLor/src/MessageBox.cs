using UnityEngine;

// The modal message box: one object made on first use and kept across scenes. It shows a message with
// an OK button, or OK and Cancel; OnOk/OnCancel are its buttons' clicks and close it before running the
// handler. While shown it is the current UICamera dialog, with the selection on its OK button (its
// buttons are labels that keys and clicks reach as NGUI's). Escape clicks Cancel unless escCancel was
// set false for this box.
public class MessageBox : MonoBehaviour
{
	public delegate void ClickHandler();

	// A message starting with this is shown left-aligned (a long text such as a system post).
	const string LeftMark = "@<<<";

	static MessageBox _instance;

	public string title = string.Empty;
	public string message = string.Empty;
	public bool alignLeft;
	public ClickHandler onOk;
	public ClickHandler onCancel;
	public bool escCancel = true;
	UILabel okButton;
	UILabel cancelButton;

	public static MessageBox instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("MessageBox");
				Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<MessageBox>();
				_instance.okButton = _instance.Button("ok", _instance.OnOk);
				_instance.cancelButton = _instance.Button("cancel", _instance.OnCancel);
				_instance.okButton.GetComponent<UIKeyNavigation>().onRight = _instance.cancelButton.gameObject;
				_instance.cancelButton.GetComponent<UIKeyNavigation>().onLeft = _instance.okButton.gameObject;
				go.SetActive(false);
			}
			return _instance;
		}
	}

	// The title of the next box.
	public void SetTitle(string t)
	{
		title = t;
	}

	public void ShowOK(string msg, string okText, ClickHandler onOk)
	{
		Show(msg, okText, null, onOk, null);
	}

	public void ShowOkCancel(string msg, string okText, string cancelText, ClickHandler onOk, ClickHandler onCancel)
	{
		Show(msg, okText, cancelText, onOk, onCancel);
	}

	public bool IsShow()
	{
		return gameObject.activeSelf;
	}

	public void OnOk()
	{
		ClickHandler h = onOk;
		Close();
		if (h != null)
			h();
	}

	public void OnCancel()
	{
		ClickHandler h = onCancel;
		Close();
		if (h != null)
			h();
	}

	void Update()
	{
		if (escCancel && Input.GetKeyDown(KeyCode.Escape))
		{
			// The key is used up: what runs after the box in this frame (a game resumed by Cancel) does not see it.
			Input.ResetInputAxes();
			OnCancel();
		}
	}

	void Show(string msg, string okText, string cancelText, ClickHandler onOk, ClickHandler onCancel)
	{
		alignLeft = msg.StartsWith(LeftMark);
		message = alignLeft ? msg.Substring(LeftMark.Length) : msg;
		this.onOk = onOk;
		this.onCancel = onCancel;
		okButton.text = okText;
		cancelButton.text = cancelText ?? string.Empty;
		cancelButton.gameObject.SetActive(cancelText != null);
		if (!IsShow())
		{
			// The key that opened the box is used up: the box does not take it as Cancel in the same frame.
			Input.ResetInputAxes();
			UICamera.PushSelection(gameObject);
			gameObject.SetActive(true);
			UICamera.selectedObject = okButton.gameObject;
		}
	}

	UILabel Button(string name, ClickHandler click)
	{
		GameObject b = new GameObject(name);
		b.transform.parent = transform;
		b.AddComponent<UIKeyNavigation>();
		UIEventListener.Get(b).onClick = go => click();
		return b.AddComponent<UILabel>();
	}

	void Close()
	{
		if (IsShow())
		{
			gameObject.SetActive(false);
			UICamera.PopSelection();
		}
		title = string.Empty;
		escCancel = true;
		onOk = onCancel = null;
	}
}

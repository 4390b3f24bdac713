using System;
using UnityEngine;
using UnityEngine.UI;

// The notice shown instead of a session when the course is not paid or no camera is there. Its back
// button leaves for the lobby; its start button goes on without a camera, and only for a paid course:
// an unpaid course stops here.
public class PurchaseUI : MonoBehaviour
{
	public GameObject noCameraNotice;
	public GameObject notPaidNotice;
	public Button startButton;

	public event Action OnBackTolobby;
	public event Action OnStartGame;

	bool paid;

	public void SetNoCameraPaidValue(bool noCamera, bool paid)
	{
		this.paid = paid;
		notPaidNotice.SetActive(!paid);
		noCameraNotice.SetActive(paid && noCamera);
		startButton.gameObject.SetActive(paid);
	}

	// Back button.
	public void BackToLobby()
	{
		if (OnBackTolobby != null) OnBackTolobby();
	}

	// Start button.
	public void StartGame()
	{
		if (paid && OnStartGame != null) OnStartGame();
	}
}

// The fitness game's end of the link with the common game UI: FitnessGameLogical finds it by
// its object's name "receiveUIEvent" and calls it; each call runs what the scene wired to it.
using UnityEngine;
using UnityEngine.Events;

public class receiveUIEvent : MonoBehaviour
{
	// the play begins (after calibration)
	public UnityEvent onGame = new UnityEvent();
	// the result is shown
	public UnityEvent onResult = new UnityEvent();
	// play goes on after a pause
	public UnityEvent onReturnToGame = new UnityEvent();

	public void call_game()
	{
		onGame.Invoke();
	}

	public void call_result()
	{
		onResult.Invoke();
	}

	public void return_to_game()
	{
		onReturnToGame.Invoke();
	}
}

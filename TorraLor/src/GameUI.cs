using UnityEngine;

// The lesson scene's two screens: the session UI and the result screen.
public class GameUI : MonoBehaviour
{
	public MainGameUI mainGameUI;
	public ResultUI resultUI;
}

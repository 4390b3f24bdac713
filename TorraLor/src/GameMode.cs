/*
 * A flow step that, on entry, shows a landscape or portrait UI chosen from the screen size and
 * hides it again on exit. Both actions load the "Game" scene.
 */
using UnityEngine;

public class GameMode : LogicalFlowAction
{
    public enum GameModeType
    {
        Train,
        Help,
        Tutorial
    }

    public static GameModeType gameMode = GameModeType.Train;

    public GameObject landScapeUI;
    public GameObject portraitUI;

    public GameObject currUI;
    public override void OnEnter()
    {
        // The UI is chosen once, on entry. A square screen gets the portrait UI, and OnExit hides
        // this same object even if the orientation has since changed.
        currUI = (Screen.width > Screen.height) ? landScapeUI : portraitUI;

        base.OnEnter();
        currUI.gameObject.SetActive(true);
    }

    public override void OnExit()
    {
        currUI.gameObject.SetActive(false);
        base.OnExit();
    }

    public void DoTutorial()
    {
        Loading.LoadLevel("Game");
    }

    public void DoGame()
    {
        Loading.LoadLevel("Game");
    }
}

/*
 * A startup flow step that clears stored preferences on first run and keeps the screen awake. It
 * initializes networking, the game manager, result committing, the config dialog and the ad
 * controller, then advances to the next step after half a second.
 */
using UnityEngine;
using System.Collections;

public class LobbyEntry : LogicalFlowAction
{
    public bool uninstall = false;

    public override void OnEnter()
    {
        base.OnEnter();

        clearPlayerPrefs();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        NWWW.Init();
        GameManager.Init();
        ResultCommiter.instance.BeginCommit();
        ConfigDialog.instance.Hide();
        ADmoviectrl.instance.init();
        StartCoroutine(GoLobby());
    }
    IEnumerator GoLobby()
    {
        yield return new WaitForSeconds(0.5f);
        GoNext();
    }
    void GoNextPhase()
    {
        StartCoroutine(GoLobby());
    }
    private void clearPlayerPrefs()
    {
       // A missing key defaults to 1, so a fresh install counts as a first run. The flag is
       // written after DeleteAll, which would otherwise remove it, so later launches keep their
       // preferences.
       int firstuse= PlayerPrefs.GetInt("needclear", 1);
       if (firstuse == 1)
       {
           PlayerPrefs.DeleteAll();
           PlayerPrefs.SetInt("needclear", 0);
       }
    }
}

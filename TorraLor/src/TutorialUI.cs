/*
 * Button handler whose Play starts the game through Gaming.instance.GoGame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUI : MonoBehaviour
{
    public GameObject title;
    public Text gamename;
    public void Play()
    {
        Gaming.instance.GoGame();
    }
}

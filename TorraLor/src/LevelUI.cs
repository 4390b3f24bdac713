/*
 * Shows a level number in levelLabel; setting test to true applies the level field once, on the
 * next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : MonoBehaviour
{
    public bool test;
    public int level;

    public Text levelLabel;

    void Update()
    {
        if (this.test)
        {
            SetLevel(level);
            test = false;
        }
    }

    public void SetLevel(int level)
    {
        levelLabel.text = level.ToString();
    }
}

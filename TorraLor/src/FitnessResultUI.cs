/*
 * Result screen view. FitnessResult fills score, calorie and time and then calls Show; SetHistory
 * sets the rank sprites, and SetCommitText changes the commit label. When enabled, it loads the
 * recorded GIF from persistent data and shows either the GIF panel or the third photo slot,
 * depending on the GIF settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using OldMoatGames;

public class FitnessResultUI : MonoBehaviour {
	
    public ResultPhotoButton[] photos;
    public AnimatedGifPlayer gifPlayer;
    public UnityEngine.UI.Toggle gifUpload;
    public GameObject gifGameObject;

	[System.Serializable]
    public class RankItem{
		public UnityEngine.UI.Image level;
		public UnityEngine.UI.Image plus;
    }

	private UIWidget[] widgets;
	
	public Sprite[] levelSprites;
	public Sprite[] PlusSprites;
	
	public int score;
	public int calorie;
	public int time;
	
	public UnityEngine.UI.Text timeLabel;
	public UnityEngine.UI.Text scoreLabel;
	public UnityEngine.UI.Text calorieLabel;
	public RankItem[] rankItems;
	public GameObject commitButton;
	public UnityEngine.UI.Text commitButtonLabel;
	
	public float tweenTime = 0.5f;
	
	private void OnEnable()
	{
        TryLoadGif();
        // A load error runs TryLoadGif again, so loading is retried every 0.1 seconds until it
        // succeeds or the object is disabled.
        gifPlayer.OnLoadError += TryLoadGif;
        if (GameConfig.usegif && GameConfig.enableUseGif)
        {
            photos[2].gameObject.SetActive(false);
        }
        else
        {
            gifGameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        gifPlayer.OnLoadError -= TryLoadGif;
    }

    void TryLoadGif()
    {
        StartCoroutine(DoTryLoadGif());
    }
    IEnumerator DoTryLoadGif()
    {
        yield return new WaitForSeconds(0.1f);
        gifPlayer.FileName = "GifCapture.gif";
        gifPlayer.Path = GifPath.PersistentDataPath;
        Debug.Log("GIFPath" + gifPlayer.Path);
        gifPlayer.Init();
        gifPlayer.AutoPlay = true;
    }
	public void Show()
	{
		this.gameObject.SetActive(true);
		calorieLabel.text = calorie.ToString();
		// time is stored in seconds and shown as whole minutes, e.g. 180 shows 3.
		timeLabel.text = (time / 60).ToString();
		scoreLabel.text = score.ToString();
        if(GameConfig.enableKeboard)
        commitButton.GetComponent<UnityEngine.UI.Button>().Select();
    }
	
	/// <summary>
	/// Only rankItems[0] is written. Example: level B with plus "-" picks levelSprites[1] and
	/// PlusSprites[1]; level S with an empty plus picks index 3 and hides the plus image.
	/// </summary>
	public void SetHistory(int idx,bool show,string date,string level,string plus)
	{
		RankItem rankItem = rankItems[0];
        rankItem.level.sprite = levelSprites[getLevelSpriteIndex(level)];
		rankItem.plus.sprite = PlusSprites[getPlusSpriteIndex(plus)];
		rankItem.plus.enabled = (plus.Length > 0);

    }

    /// <summary>
    /// Unknown letters fall back to index 0, the same index as A.
    /// </summary>
    int getLevelSpriteIndex(string level)
    {
        int result = 0;
        switch (level)
        {
            case "A":
                result = 0;
                break;
            case "B":
                result = 1;
                break;
            case "C":
                result = 2;
                break;
            case "S":
                result = 3;
                break;
            default:
                break;
        }
        return result;
    }

    int getPlusSpriteIndex(string plus)
    {
        int result = 0;

        if (plus == "-")
        {
            result = 1;
        }

        return result;
    }

	public void SetCommitText(string t)
	{
		commitButtonLabel.text = t;
	}
}

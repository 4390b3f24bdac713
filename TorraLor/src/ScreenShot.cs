/*
 * Keeps up to three captured frames, sorted from highest to lowest score, in the shared instance's
 * capturePhotos list, which Result reads and overwrites after a session. Each capture copies a
 * source texture into a render texture with Graphics.Blit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ICSharpCode.SharpZipLib.Zip;

[Serializable]
public class CapturePhoto
{
	public RenderTexture texture;
	public bool used;
	public int score;
	public MotionSegment.Result result = MotionSegment.Result.Good;
	
	public CapturePhoto()
	{
	}
	
	public CapturePhoto(int i)
	{
		// Half the screen width and height, via a right shift.
		texture = new RenderTexture( Screen.width >> 1 , Screen.height >> 1, 16, RenderTextureFormat.ARGB32);
		texture.Create();
		texture.DiscardContents();
	}
	
	public void Release()
	{
		UnityEngine.Object.Destroy(texture);
		texture = null;
	}
}

public class ScreenShot : MonoBehaviour
{
	public static ScreenShot instance = null;
		
	public List<CapturePhoto> capturePhotos = new List<CapturePhoto>();

	public Camera caochi;
	public int needThrowFirstShotCnt = 2;
	
	int lastGroup = -1;
	void Awake()
	{
		instance = this;
		lastGroup = -1;
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	//src - 截图的源头
	public void TakeScreenShot(Texture src, float factor, int score, int group, MotionSegment.Result r)
	{
		// A group equal to the previous call's group is ignored, so one group yields at most one
		// capture in a row.
		if (group == lastGroup) return;

		CapturePhoto freePhoto = null;
		
		// Below three entries a new slot is added. When the list is full, only a score above the
		// lowest, which sits at index 2 after the last sort, replaces it: with 90, 70 and 40 held,
		// a new 50 overwrites the 40 and the list sorts to 90, 70, 50.
		if (capturePhotos.Count < 3)
		{
			freePhoto = new CapturePhoto();
			capturePhotos.Add(freePhoto);
		}
		else if (score > capturePhotos[2].score)
		{
			freePhoto = capturePhotos[2];
		}
		
		if (freePhoto != null)
		{
			freePhoto.score = score;
			freePhoto.result = r;
			freePhoto = TakeScreenShot(src, freePhoto, factor);
		}
		
		// Sorting in descending order keeps the lowest score at index 2 for the next comparison.
		capturePhotos.Sort((CapturePhoto x, CapturePhoto y) => {
			return y.score - x.score;
		});
		
		lastGroup = group;
	}
	
	public void TakeCaochiShot(float factor, int score, int group)
	{
		// The camera renders first so that its target texture holds the current frame before the
		// copy.
		caochi.Render();
		
		TakeScreenShot(caochi.targetTexture, factor, score, group, MotionSegment.Result.Excellent);
	}
	
	CapturePhoto TakeScreenShot(Texture src, CapturePhoto p, float factor)
	{
		CapturePhoto cp = p != null ? p : new CapturePhoto();
		cp.texture = TakeScreenShotRenderTex(src, cp.texture, factor);
		cp.used = true;
		return cp;
	}
	
	RenderTexture TakeScreenShotRenderTex(Texture src, RenderTexture tex, float factor)
	{
		// A slot without a texture gets a new one sized as the screen times factor, so factor 1
		// gives full screen; an existing texture is reused at its own size.
		RenderTexture rt = tex != null ? tex : new RenderTexture((int)(Screen.width*factor), (int)(Screen.height*factor), 16);
		if (!rt.IsCreated())
		{
			rt.Create();
		}
		rt.DiscardContents();
		
		Graphics.Blit(src, rt);
		
		return rt;
	}
}

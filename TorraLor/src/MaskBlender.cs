/*
 * Renders the mask through this object's own camera into a temporary texture, then blits that into
 * the destination with a tinted material. Start turns the camera off, so it renders only when
 * DoPostEffect calls Render.
 */
using UnityEngine;

public class MaskBlender : MaskPostEffect
{
	public static MaskBlender instance = null;
	
	public bool stopOnStart;
	public MeshRenderer meshRenderer;
	public Material addtiveMat;
	public Color color = Color.white; 
	public float instensity = 1;
		
	private MaskBlender(){
		instance = this;
	}
	
	void Start ()
	{
		if(stopOnStart)
		{
			this.enabled = false;
		}
		GetComponent<Camera>().enabled = false;
	
	}
	
	public override void DoPostEffect (Texture mask,RenderTexture dst)
	{
		if (!this.enabled){
			return;
		}
		
		// In play mode, material gives this renderer its own copy; in the editor, sharedMaterial
		// edits the asset instead.
		if(Application.isPlaying)
		{
			meshRenderer.material.color = Color.white;	
			meshRenderer.material.mainTexture = mask;
		}
		else
		{
			meshRenderer.sharedMaterial.color = Color.white;	
			meshRenderer.sharedMaterial.mainTexture = mask;
		}
		
		RenderTexture tempTex = RenderTexture.GetTemporary(dst.width,dst.height,dst.depth,dst.format);
		GetComponent<Camera>().targetTexture = tempTex;
		
		GetComponent<Camera>().Render();
		
		// Tint lerps from opaque black to color by instensity, e.g. 0.5 gives halfway.
		addtiveMat.SetColor("_TintColor",Color.Lerp(new Color(0,0,0,1),color,instensity));
	
		dst.DiscardContents();
		Graphics.Blit(tempTex,dst,addtiveMat);
		
		RenderTexture.ReleaseTemporary(tempTex);
		
		
	}
}

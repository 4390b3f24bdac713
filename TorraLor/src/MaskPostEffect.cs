/*
 * Base hook for mask effects; its DoPostEffect does nothing unless overridden.
 */
using UnityEngine;

public class MaskPostEffect : MonoBehaviour {
	
	public MaskPostEffect (){
	
	}
	
	virtual public void DoPostEffect(Texture mask,RenderTexture dst){
	}
	
	

}

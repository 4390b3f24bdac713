// Stand-in for NGUI's UITexture: a widget drawing one texture with a material.
using UnityEngine;

public class UITexture : UIWidget {
	public Texture mainTexture;
	public Material material;
	public bool fixedAspect;
}

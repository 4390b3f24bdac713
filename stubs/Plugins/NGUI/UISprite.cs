// Stand-in for NGUI's UISprite: a widget drawing a named sprite of an atlas, possibly partly filled.
public class UISprite : UIWidget {
	public string spriteName = "";
	public float fillAmount = 1;
}

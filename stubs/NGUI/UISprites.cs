// Stand-in for NGUI's sprite widgets UIBasicSprite, UISprite, UI2DSprite and UITexture (headless NGUI stand-in).
using UnityEngine;

public class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	public Type type = Type.Simple;
	public Flip flip = Flip.Nothing;

	float mFillAmount = 1f;
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	/// <summary>
	/// Only stored here: nothing draws the sprite or looks it up in the atlas.
	/// </summary>
	public UIAtlas atlas { get; set; }
	public string spriteName { get; set; } = "";
}

public class UI2DSprite : UIBasicSprite
{
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture { get; set; }
}

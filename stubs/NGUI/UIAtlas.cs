// Stand-in for NGUI's UIAtlas, UISpriteData and UIFont (headless NGUI stand-in): no art is held.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		for (int i = 0; i < spriteList.Count; ++i)
			if (spriteList[i].name == name) return spriteList[i];
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}

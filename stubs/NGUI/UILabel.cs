// Stand-in for NGUI's UILabel and NGUIText (headless NGUI stand-in): the label keeps its text and style.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
	public int fontSize = 16;
	public Color effectColor = Color.black;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
}

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	static readonly string[] mTags = { "[-]", "[b]", "[/b]", "[i]", "[/i]", "[u]", "[/u]", "[s]", "[/s]",
		"[c]", "[/c]", "[sub]", "[/sub]", "[sup]", "[/sup]", "[/url]" };

	// Moves index past the markup symbols (color and style tags) that start at index.
	public static bool ParseSymbol(string text, ref int index)
	{
		bool found = false;
		while (text != null && index < text.Length && text[index] == '[')
		{
			int len = SymbolLength(text, index);
			if (len == 0) break;
			index += len;
			found = true;
		}
		return found;
	}

	static int SymbolLength(string text, int index)
	{
		for (int i = 0; i < mTags.Length; ++i)
			if (string.CompareOrdinal(text, index, mTags[i], 0, mTags[i].Length) == 0) return mTags[i].Length;
		int close = text.IndexOf(']', index);
		if (close < 0) return 0;
		string inner = text.Substring(index + 1, close - index - 1);
		if (inner.StartsWith("url=")) return close - index + 1;
		if (inner.Length != 6 && inner.Length != 8) return 0;
		for (int i = 0; i < inner.Length; ++i)
			if (!System.Uri.IsHexDigit(inner[i])) return 0;
		return close - index + 1;
	}
}

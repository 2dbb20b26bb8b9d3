// Replaces NGUI (the NGUI widget kit): UILabel, a text widget; its size follows the text as NGUI's overflow modes do.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	string mText = "";
	int mFontSize = 16;
	UIFont mFont;
	Overflow mOverflow = Overflow.ShrinkContent;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	/// The language table code the label's text comes from (0: none).
	public int languageCode;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; ProcessText(); }
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Max(1, value); ProcessText(); } }
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }
	public UIFont font { get { return mFont; } set { mFont = value; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; ProcessText(); } }

	/// Old NGUI's fixed line width: 0 lets the label grow freely, otherwise it wraps at that width.
	public int lineWidth
	{
		get { return mWidth; }
		set
		{
			if (value > 0) { mWidth = value; if (mOverflow == Overflow.ResizeFreely) mOverflow = Overflow.ResizeHeight; }
			else mOverflow = Overflow.ResizeFreely;
			ProcessText();
		}
	}

	/// NGUI 3 keeps this only for old code; the size is in width/height.
	public Vector2 relativeSize { get { return Vector2.one; } }

	public override int width { get { return mWidth; } set { base.width = value; ProcessText(); } }

	/// Copies the look of another label (font, size, colour, pivot, overflow, dimensions).
	public void Copy(UILabel src)
	{
		if (src == null) return;
		mFont = src.mFont;
		mFontSize = src.mFontSize;
		mColor = src.mColor;
		mPivot = src.mPivot;
		mOverflow = src.mOverflow;
		gradientTop = src.gradientTop;
		gradientBottom = src.gradientBottom;
		mWidth = src.mWidth;
		mHeight = src.mHeight;
		mDepth = src.mDepth;
		ProcessText();
	}

	static float CharWidth(char c, int size) { return c < 0x1100 ? size * 0.5f : size; }

	/// Lays out the text at the font size: returns its width and height; wrapWidth 0 means no wrapping.
	Vector2 Measure(int wrapWidth)
	{
		float maxW = 0f, lineW = 0f;
		int lines = 1;
		foreach (char c in mText)
		{
			if (c == '\n') { maxW = Mathf.Max(maxW, lineW); lineW = 0f; ++lines; continue; }
			float cw = CharWidth(c, mFontSize);
			if (wrapWidth > 0 && lineW > 0f && lineW + cw > wrapWidth) { maxW = Mathf.Max(maxW, lineW); lineW = 0f; ++lines; }
			lineW += cw;
		}
		maxW = Mathf.Max(maxW, lineW);
		return new Vector2(maxW, lines * mFontSize);
	}

	void ProcessText()
	{
		if (mOverflow == Overflow.ResizeFreely)
		{
			Vector2 v = Measure(0);
			mWidth = Mathf.Max(2, Mathf.CeilToInt(v.x));
			mHeight = Mathf.Max(2, Mathf.CeilToInt(v.y));
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			mHeight = Mathf.Max(2, Mathf.CeilToInt(Measure(mWidth).y));
		}
	}
}

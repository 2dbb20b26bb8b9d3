// Replaces NGUI (the NGUI widget kit): UISprite, a widget showing one sprite of an atlas by name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	protected UIAtlas mAtlas;
	protected string mSpriteName = "";

	/// The atlas; a sprite given none gets an (empty) atlas of its own.
	public UIAtlas atlas
	{
		get
		{
			if (mAtlas == null) mAtlas = GetComponent<UIAtlas>() ?? gameObject.AddComponent<UIAtlas>();
			return mAtlas;
		}
		set { mAtlas = value; }
	}

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
	public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } }

	public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

	public void MakePixelPerfect()
	{
		UISpriteData sp = GetAtlasSprite();
		if (sp != null && sp.width > 0 && sp.height > 0) SetDimensions(sp.width, sp.height);
	}
}

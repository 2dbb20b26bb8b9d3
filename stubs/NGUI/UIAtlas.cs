// Replaces NGUI (the NGUI widget kit): UIAtlas, a named list of sprites on one texture (art is names only here).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	List<UISpriteData> mSprites = new List<UISpriteData>();
	public Texture texture;

	public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value ?? new List<UISpriteData>(); } }

	/// Names the atlas holds, comma separated (lets a view fill the list).
	public string sprites
	{
		get { return string.Join(",", mSprites.ConvertAll(s => s.name)); }
		set
		{
			mSprites = new List<UISpriteData>();
			if (string.IsNullOrEmpty(value)) return;
			foreach (string s in value.Split(',')) if (s.Length > 0) mSprites.Add(new UISpriteData(s, 0, 0));
		}
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < mSprites.Count; ++i) if (mSprites[i] != null && mSprites[i].name == name) return mSprites[i];
		return null;
	}
}

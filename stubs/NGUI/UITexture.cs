// Replaces NGUI (the NGUI widget kit): UITexture, a widget showing one texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	Texture mTexture;
	public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

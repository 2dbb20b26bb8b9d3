// Replaces NGUI (the NGUI widget kit): UIFont, a font asset that may be redirected to a replacement font.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	UIFont mReplacement;
	public UIFont replacement { get { return mReplacement; } set { mReplacement = (value == this) ? null : value; } }
}

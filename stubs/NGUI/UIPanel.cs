// Replaces NGUI (the NGUI widget kit): UIPanel, the container that draws and clips its widgets.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	float mAlpha = 1f;
	int mDepth = 0;
	public Clipping clipping = Clipping.None;
	/// Clip rectangle: x, y = centre, z, w = size.
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipOffset = Vector2.zero;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	bool clipped { get { return clipping != Clipping.None; } }
	public float width { get { return clipped ? baseClipRegion.z : Screen.width; } }
	public float height { get { return clipped ? baseClipRegion.w : Screen.height; } }

	/// The visible area in the panel's local space: x, y = centre, z, w = size.
	public Vector4 finalClipRegion
	{
		get
		{
			if (!clipped) return new Vector4(0f, 0f, Screen.width, Screen.height);
			return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
		}
	}

	/// Whether a world-space point falls inside the panel's clip area.
	public bool IsVisible(Vector3 worldPos)
	{
		if (mAlpha < 0.001f) return false;
		if (!clipped) return true;
		Vector3 p = transform.InverseTransformPoint(worldPos);
		Vector4 cr = finalClipRegion;
		return Mathf.Abs(p.x - cr.x) <= cr.z * 0.5f && Mathf.Abs(p.y - cr.y) <= cr.w * 0.5f;
	}

	/// How far content spanning min..max (local) must move to lie within the clip area.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float ox = Constrain(min.x, max.x, cr.x - cr.z * 0.5f, cr.x + cr.z * 0.5f);
		float oy = Constrain(min.y, max.y, cr.y - cr.w * 0.5f, cr.y + cr.w * 0.5f);
		return new Vector3(ox, oy, 0f);
	}

	// Offset for content [cMin, cMax] in view [vMin, vMax]: smaller content must lie inside the view,
	// larger content may not leave a gap at either edge.
	static float Constrain(float cMin, float cMax, float vMin, float vMax)
	{
		if (cMax - cMin <= vMax - vMin)
		{
			if (cMin < vMin) return vMin - cMin;
			if (cMax > vMax) return vMax - cMax;
			return 0f;
		}
		if (cMin > vMin) return vMin - cMin;
		if (cMax < vMax) return vMax - cMax;
		return 0f;
	}
}

// Replaces NGUI (the NGUI widget kit): NGUIMath, here the widget-bounds calculation.
using UnityEngine;

public static class NGUIMath
{
	/// Bounds of the active widgets under content, in relativeTo's local space (zero size when there are none).
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(false))
		{
			if (!w.enabled) continue;
			Vector2 po = w.pivotOffset;
			Vector3 lo = new Vector3(-po.x * w.width, -po.y * w.height, 0f);
			Vector3 hi = new Vector3(lo.x + w.width, lo.y + w.height, 0f);
			Vector3 a = relativeTo.InverseTransformPoint(w.transform.TransformPoint(lo));
			Vector3 c = relativeTo.InverseTransformPoint(w.transform.TransformPoint(hi));
			if (!any) { b = new Bounds(a, Vector3.zero); any = true; } else b.Encapsulate(a);
			b.Encapsulate(c);
		}
		return b;
	}
}

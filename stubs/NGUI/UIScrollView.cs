// Replaces NGUI (the NGUI widget kit): UIScrollView, moves a clipped panel's content; the game's lastPos /
// MoveAbsoluteUser / RestrictWithinBoundsForce included.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// The scroll position last reached (the panel's local position).
	public Vector3 lastPos { get { return transform.localPosition; } }

	/// Bounds of the content's widgets, in this object's local space.
	public virtual Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	protected bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	protected bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	protected virtual void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
	}

	void OnScrollBar()
	{
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, false);
	}

	/// Moves the content by a local offset (the panel moves, its clip offset the other way).
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
	}

	/// Puts the scroll back at a saved position (a lastPos).
	public void MoveAbsoluteUser(Vector3 pos)
	{
		DisableSpring();
		MoveRelative(pos - transform.localPosition);
	}

	void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal) constraint.x = 0f;
		if (!vertical) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (!instant) SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		else { MoveRelative(constraint); UpdateScrollbars(false); }
		return true;
	}

	/// Keeps the content inside the panel at once, in the directions it may move.
	public void RestrictWithinBoundsForce()
	{
		DisableSpring();
		RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
	}

	/// Sets the scroll bars from the content position.
	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 cr = p.finalClipRegion;
		if (horizontalScrollBar != null)
		{
			float over = b.size.x - cr.z;
			float v = over > 0f ? Mathf.Clamp01(((cr.x - cr.z * 0.5f) - b.min.x) / over) : 0f;
			SetBar(horizontalScrollBar, v);
		}
		if (verticalScrollBar != null)
		{
			float over = b.size.y - cr.w;
			float v = over > 0f ? Mathf.Clamp01((b.max.y - (cr.y + cr.w * 0.5f)) / over) : 0f;
			SetBar(verticalScrollBar, v);
		}
	}

	// Sets a bar without moving the content back through its on-change list.
	static void SetBar(UIProgressBar bar, float v)
	{
		UIProgressBar before = UIProgressBar.current;
		UIProgressBar.current = bar;
		bar.value = v;
		UIProgressBar.current = before;
	}

	/// Scrolls to a relative amount (0..1 per axis) of the content.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		DisableSpring();
		Bounds b = bounds;
		Vector4 cr = p.finalClipRegion;
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally && b.size.x > cr.z)
		{
			float left = b.min.x + (b.size.x - cr.z) * Mathf.Clamp01(x);
			move.x = (cr.x - cr.z * 0.5f) - left;
		}
		if (canMoveVertically && b.size.y > cr.w)
		{
			float top = b.max.y - (b.size.y - cr.w) * Mathf.Clamp01(y);
			move.y = (cr.y + cr.w * 0.5f) - top;
		}
		MoveRelative(move);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}
}

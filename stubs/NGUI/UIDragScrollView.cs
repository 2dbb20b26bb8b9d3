// Replaces NGUI (the NGUI widget kit): UIDragScrollView, passes drags on an item to the scroll view it sits in.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start() { if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>(); }

	void OnDrag(Vector2 delta)
	{
		if (scrollView == null || !enabled) return;
		scrollView.MoveRelative(new Vector3(scrollView.movement == UIScrollView.Movement.Vertical ? 0f : delta.x,
			scrollView.movement == UIScrollView.Movement.Horizontal ? 0f : delta.y, 0f));
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && !pressed && scrollView.restrictWithinPanel) scrollView.RestrictWithinBounds(false);
	}
}

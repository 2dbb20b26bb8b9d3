// Replaces the reuse scroll view kit (an NGUI add-on): UIReuseDragScrollView, passes drags on a reused cell to its
// UIReuseScrollView.
using UnityEngine;

public class UIReuseDragScrollView : MonoBehaviour
{
	public UIReuseScrollView scrollView;

	void Start() { if (scrollView == null) scrollView = GetComponentInParent<UIReuseScrollView>(); }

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

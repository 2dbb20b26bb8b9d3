// Replaces NGUI (the NGUI widget kit): UIWidget, the base of sprites, labels and textures.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;
	UIDrawCall mDrawCall;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = Mathf.Clamp01(value); } }
	public virtual Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public virtual Texture mainTexture { get { return null; } set { throw new System.NotImplementedException(GetType() + " has no mainTexture setter"); } }

	/// The panel that draws this widget: the nearest UIPanel up the hierarchy.
	public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }

	/// The draw call exists only while the widget is drawn (active under a panel).
	public UIDrawCall drawCall
	{
		get
		{
			UIPanel p = panel;
			if (p == null || !gameObject.activeInHierarchy || !enabled) return null;
			if (mDrawCall == null) mDrawCall = new UIDrawCall();
			mDrawCall.renderQueue = UIDrawCall.startingRenderQueue + p.depth * 100 + Mathf.Clamp(mDepth, 0, 99);
			return mDrawCall;
		}
	}

	public void SetDimensions(int w, int h) { width = w; height = h; }
	public virtual void MarkAsChanged() { }

	/// Offset of the bottom-left corner from the pivot, in local units.
	public Vector2 pivotOffset
	{
		get
		{
			int i = (int)mPivot;
			float x = (i % 3) * 0.5f, y = 1f - (i / 3) * 0.5f;
			return new Vector2(x, y);
		}
	}
}

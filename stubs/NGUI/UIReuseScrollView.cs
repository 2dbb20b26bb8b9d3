// Replaces the reuse scroll view kit (an NGUI add-on): UIReuseScrollView, the scroll view over a UIReuseGrid.
public class UIReuseScrollView : UIScrollView
{
}

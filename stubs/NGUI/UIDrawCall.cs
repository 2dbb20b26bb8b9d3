// Replaces NGUI (the NGUI widget kit): UIDrawCall, here only the render queue a widget is drawn with.
public class UIDrawCall
{
	public const int startingRenderQueue = 3000;
	public int renderQueue = startingRenderQueue;
}

// Replaces NGUI (the NGUI widget kit): UISpriteData, one sprite's entry in an atlas.
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y;
	public int width, height;

	public UISpriteData() { }
	public UISpriteData(string strName, int w, int h) { name = strName; width = w; height = h; }
}

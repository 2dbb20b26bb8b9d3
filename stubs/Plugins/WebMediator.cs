// Stand-in for the WebMediator web-view plugin (WebMediator): keeps the page, margins and visibility it is
// given; there is no web view, so no page message ever arrives.
public static class WebMediator
{
	static string s_strUrl = string.Empty;
	static int s_iLeft, s_iTop, s_iRight, s_iBottom;
	static bool s_bVisible;

	public static void Install() { PluginPump.Log("WebMediator", "Install"); }
	public static void LoadUrl(string url) { PluginPump.Log("WebMediator", "LoadUrl " + url); s_strUrl = url; }
	public static void SetMargin(int left, int top, int right, int bottom)
	{
		PluginPump.Log("WebMediator", "SetMargin " + left + "," + top + "," + right + "," + bottom);
		s_iLeft = left; s_iTop = top; s_iRight = right; s_iBottom = bottom;
	}
	public static void Show() { PluginPump.Log("WebMediator", "Show " + s_strUrl); s_bVisible = true; }
	public static void Hide() { PluginPump.Log("WebMediator", "Hide"); s_bVisible = false; }
	public static void PollMessage() { }
}

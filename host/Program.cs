// The start: does Unity's part for the game's scripts. Loads the first scene (Title), runs frames at a fixed step
// and reads the player's commands, one a line, from standard input or the file given as the argument, until they end,
// `quit` or the game asks to quit (Application.Quit), which ends the program as a phone's game ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
	public const float Step = 1f / 30f;

	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Start();
		string line;
		while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
		{
			if (!Run(line)) break;
		}
		return 0;
	}

	/// Loads the first scene as Unity would at launch: the patch scene (logos, version check, login), which goes on to the title.
	public static void Start()
	{
		// The scripts parse the tables' numbers ("0.2") in the current culture: they run in the invariant one, and the
		// phone's language and region stay in the UI culture, where the activity stand-in reads them.
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		UnityEngine.Random.InitState(1);	// a run plays the same each time
		CDefine.randSeed = new System.Random(1);
		EngineHost.SceneLoader = SceneTable.Load;
		SceneManager.LoadScene(SceneTable.NameOf("strScenePatch"));
		Frames(1);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count && !EngineHost.QuitRequested; i++) { WWW.HostWaitReplies(5000); EngineHost.Frame(Step); }
	}

	/// Does one command of the player's (type TEXT: the keyboard types into the input last tapped); false on quit.
	public static bool Run(string line)
	{
		var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		Console.WriteLine("> " + line.Trim());
		string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
		switch (words[0])
		{
			case "tap": Touch(arg, true, true); break;
			case "press": Touch(arg, true, false); break;
			case "release": Touch(arg, false, true); break;
			case "key":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				Input.HostSetKey(key, true);
				Frames(1);
				Input.HostSetKey(key, false);
				break;
			case "type": Input.HostType(arg); break;
			case "stick":
				float x = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
				float y = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
				// NGUI's joystick reads Horizontal/Vertical, the game's pad input X axis/Y axis.
				Input.HostSetAxis("Horizontal", x);
				Input.HostSetAxis("Vertical", y);
				Input.HostSetAxis("X axis", x);
				Input.HostSetAxis("Y axis", y);
				break;
			case "wait":
				Frames(Math.Max(1, (int)Math.Round(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) / Step)));
				return true;
			case "joypad": Input.HostSetJoystickNames(arg ?? string.Empty); break;	// a pad of that name plugged in, none without a name
			case "sleep":	// real time passes with no frame, as replies over the network need
				System.Threading.Thread.Sleep((int)(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) * 1000));
				return true;
			case "show": Console.Write(Show()); return true;
			case "quit": return false;
			default: Console.WriteLine("unknown command: " + words[0]); return true;
		}
		Frames(1);
		return true;
	}

	/// The active object of that name nearest the top of the hierarchy.
	public static GameObject FindActive(string name)
	{
		return Object.FindObjectsOfType<Transform>()
			.Where(t => t.name == name && t.gameObject.activeInHierarchy)
			.OrderBy(Depth).Select(t => t.gameObject).FirstOrDefault();
	}

	static int Depth(Transform t)
	{
		int depth = 0;
		for (; t.parent != null; t = t.parent) depth++;
		return depth;
	}

	static void Touch(string name, bool press, bool release)
	{
		var go = FindActive(name);
		if (go == null) { Console.WriteLine("no active object named " + name); return; }
		UICamera.hoveredObject = go;
		UICamera.selectedObject = go;
		UICamera.current = Object.FindObjectOfType<UICamera>();
		if (press) go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (release)
		{
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (press) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// What the player sees: every active label's text, sprite's name and check box's state, by the object's path.
	public static string Show()
	{
		var text = new System.Text.StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
		foreach (var label in Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.enabled))
			text.AppendLine("label " + PathOf(label.transform) + ": " + label.text);
		foreach (var sprite in Object.FindObjectsOfType<UISprite>().Where(s => s.gameObject.activeInHierarchy && s.enabled))
			text.AppendLine("sprite " + PathOf(sprite.transform) + ": " + sprite.spriteName);
		foreach (var toggle in Object.FindObjectsOfType<UIToggle>().Where(t => t.gameObject.activeInHierarchy))
			text.AppendLine("toggle " + PathOf(toggle.transform) + ": " + (toggle.value ? "on" : "off"));
		return text.ToString();
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}

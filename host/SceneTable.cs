// The start's scene table: each scene of the game (named by CDefine's strScene* fields) with the root scripts that
// Unity's scene file would hold, and the view of its UI root under Assets/Resources.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SceneTable
{
	static readonly (string field, string view, string[] scripts)[] Scenes =
	{
		("strSceneTitle", "Scenes/Title", new[] { "CTitleUI" }),
		("strScenePatch", "Scenes/Patch", new[] { "CPatchUI" }),
		("strSceneCharacterStart", "Scenes/CharacterStart", new[] { "CCharacterStartUI" }),
		("strSceneMain", "Scenes/Main", new[] { "CMainUI" }),
		("strSceneCharacter", "Scenes/Character", new[] { "CCharacterUI" }),
		("strSceneLoading", "Scenes/Loading", new[] { "CLoadingUI" }),
		("strSceneGamePlay", "Scenes/GamePlay", new[] { "CGamePlay textureBlack=Atlas/blackDot", "CGamePlayUI" }),
		("strSceneEnding", "Scenes/Ending", new[] { "CEndingUI" }),
	};

	static readonly Assembly Game = Assembly.Load("Game");

	/// The scene's name as the game spells it (the value of CDefine's field).
	public static string NameOf(string field)
	{
		return (string)Game.GetType("CDefine").GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	/// Builds the scene: its UI root from the view, then an object holding its root scripts, whose m_goUIRoot
	/// and the assets the scene file names (`field=resource path`) are set before Awake as the scene file would. A scene not in the table (a stage's 3D map) holds nothing.
	public static bool Load(string name)
	{
		var scene = Scenes.FirstOrDefault(s => NameOf(s.field) == name);
		if (scene.field == null) return false;
		GameObject root = null;
		if (System.IO.File.Exists(System.IO.Path.Combine(Application.dataPath, "Resources", scene.view + ".txt")))
		{
			var prefab = (GameObject)Resources.Load(scene.view);
			root = (GameObject)Object.Instantiate(prefab);
			root.name = prefab.name;
		}
		var holder = new GameObject(name);
		holder.SetActive(false);
		foreach (var script in scene.scripts)
		{
			var words = script.Split(' ');
			var component = holder.AddComponent(Game.GetType(words[0]));
			foreach (var asset in words.Skip(1).Select(w => w.Split('=')))
			{
				var assetField = component.GetType().GetField(asset[0]);
				assetField.SetValue(component, Resources.Load(asset[1], assetField.FieldType));
			}
			var field = component.GetType().GetField("m_goUIRoot");
			if (field != null) field.SetValue(component, root);
		}
		holder.SetActive(true);
		return true;
	}
}

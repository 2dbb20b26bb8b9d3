// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager, Scene, LoadSceneMode; loading asks EngineHost.SceneLoader.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string m_name;
		public string name => m_name;
		public string path => "Assets/Scenes/" + m_name + ".unity";
		public int buildIndex => -1;
		public bool isLoaded => m_name != null;
		public bool IsValid() => m_name != null;
		public int rootCount => GetRootGameObjects().Length;
		public GameObject[] GetRootGameObjects() => EngineHost.s_objects.Where(g => !g.m_destroyed && g.transform.m_parent == null).ToArray();
	}

	public static class SceneManager
	{
		public static int sceneCount => 1;
		public static Scene GetActiveScene() => new Scene { m_name = EngineHost.s_activeScene };
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			if (mode == LoadSceneMode.Additive)
			{
				if (EngineHost.SceneLoader == null || !EngineHost.SceneLoader(sceneName)) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded.");
				op.Complete();
			}
			else EngineHost.LoadScene(sceneName, op);
			return op;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager, Scene, LoadSceneMode; loading asks EngineHost.SceneLoader at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string m_name;
		public string name => m_name;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { m_name = EngineHost.s_activeScene };
		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			EngineHost.LoadScene(sceneName, op, mode == LoadSceneMode.Additive);
			return op;
		}
	}
}

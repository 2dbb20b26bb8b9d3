// Stand-in for the Unity engine (UnityEngine): EngineHost, the headless frame loop the host drives (stand-in only, not a Unity type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class InvokeEntry { public MonoBehaviour owner; public string name; public double at; public bool cancelled; }

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		internal static readonly List<(Object obj, double at)> s_destroyQueue = new List<(Object, double)>();
		internal static bool s_inEndOfFrame;
		internal static string s_pendingScene;
		internal static bool s_pendingAdditive;
		internal static AsyncOperation s_pendingOp;
		internal static string s_activeScene = "";

		public static Func<string, bool> SceneLoader;
		public static bool QuitRequested { get; internal set; }

		static string s_root;
		public static string RootPath
		{
			get
			{
				if (s_root != null) return s_root;
				string env = Environment.GetEnvironmentVariable("GAME_ROOT");
				if (!string.IsNullOrEmpty(env)) return s_root = Path.GetFullPath(env);
				for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return s_root = d.FullName;
				return s_root = Directory.GetCurrentDirectory();
			}
			set => s_root = value;
		}

		public static void Frame(float dt)
		{
			Time.Advance(dt);
			Input.NewFrame();
			foreach (var b in Live()) if (!b.m_started && b is MonoBehaviour) Start(b);
			float dt0 = Time.deltaTime;
			while (Time.NextFixedStep())
			{
				Time.SetDelta(Time.fixedDeltaTime);
				foreach (var b in Live()) if (b is MonoBehaviour && b.m_started) CallMessage(b, "FixedUpdate", null, false);
			}
			Time.SetDelta(dt0);
			Safe(Physics.DispatchTriggers);
			foreach (var b in Live()) Safe(b.EngineTick);
			foreach (var b in Live()) if (b is MonoBehaviour) { if (!b.m_started) Start(b); if (IsLive(b)) CallMessage(b, "Update", null, false); }
			foreach (var c in s_coroutines.ToArray()) if (c.Ready(false)) c.Step();
			RunInvokes();
			foreach (var b in Live()) if (b is MonoBehaviour && b.m_started) CallMessage(b, "LateUpdate", null, false);
			RunGUI();
			s_inEndOfFrame = true;
			foreach (var c in s_coroutines.ToArray()) if (c.Ready(true)) c.Step();
			s_inEndOfFrame = false;
			RunDestroys();
			if (s_pendingScene != null) LoadPendingScene();
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done);
			s_invokes.RemoveAll(i => i.cancelled);
		}

		public static void Reset()
		{
			foreach (var g in s_objects.ToArray()) if (g.transform.m_parent == null) Object.DestroyNow(g);
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroyQueue.Clear();
			s_pendingScene = null; s_pendingOp = null; s_activeScene = ""; QuitRequested = false;
			Resources.ClearCache();
			Input.Clear();
			Time.ResetTime();
		}

		static bool IsLive(Behaviour b) => !b.m_destroyed && b.enabled && b.m_gameObject.activeInHierarchy;
		static IEnumerable<Behaviour> Live() { foreach (var b in s_behaviours.ToArray()) if (IsLive(b)) yield return b; }
		static void Start(Behaviour b) { b.m_started = true; CallMessage(b, "Start", null, false); }
		static void Safe(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

		static void RunInvokes()
		{
			foreach (var i in s_invokes.ToArray())
			{
				if (i.cancelled || Time.timeAsDouble < i.at - 1e-6) continue;
				if (Object.IsNull(i.owner)) { i.cancelled = true; continue; }
				i.cancelled = true;
				if (!CallMessage(i.owner, i.name, null, false)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
			}
		}

		/// <summary>
		/// Only KeyDown and Repaint events reach OnGUI here, and no mouse events. Unity also runs
		/// OnGUI for a Layout event before each event.
		/// </summary>
		static void RunGUI()
		{
			var gui = Live().Where(b => b is MonoBehaviour && b.m_started && FindMethod(b.GetType(), "OnGUI") != null).ToArray();
			if (gui.Length == 0) return;
			foreach (var k in Input.KeysDownThisFrame())
			{
				Event.current = new Event { type = EventType.KeyDown, keyCode = k, shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) };
				foreach (var b in gui) if (IsLive(b)) CallMessage(b, "OnGUI", null, false);
			}
			Event.current = new Event { type = EventType.Repaint };
			foreach (var b in gui) if (IsLive(b)) CallMessage(b, "OnGUI", null, false);
			Event.current = null;
		}

		static void RunDestroys()
		{
			var due = s_destroyQueue.Where(d => d.at <= Time.timeAsDouble + 1e-6).ToArray();
			s_destroyQueue.RemoveAll(d => d.at <= Time.timeAsDouble + 1e-6);
			foreach (var d in due) Safe(() => Object.DestroyNow(d.obj));
		}

		internal static void LoadScene(string name, AsyncOperation op, bool additive)
		{
			s_pendingScene = name;
			s_pendingOp = op;
			s_pendingAdditive = additive;
		}
		static void LoadPendingScene()
		{
			string name = s_pendingScene;
			var op = s_pendingOp;
			s_pendingScene = null; s_pendingOp = null;
			if (!s_pendingAdditive)
			{
				foreach (var g in s_objects.ToArray())
					if (!g.m_destroyed && g.transform.m_parent == null && !g.m_dontDestroy) Object.DestroyNow(g);
				s_activeScene = name;
			}
			// Scenes are built by the host's SceneLoader callback, which takes the scene name, not
			// loaded from scene assets as Unity does.
			if (SceneLoader == null) Debug.LogError("Scene '" + name + "' couldn't be loaded: no EngineHost.SceneLoader.");
			else if (!SceneLoader(name)) Debug.Log("Scene '" + name + "' has nothing to build.");
			op?.Complete();
		}

		// ---- reflection: messages by name ----
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && m == null && t != typeof(object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return s_methods[(type, name)] = m;
		}

		// Calls the method of that name on the component (0 or 1 parameter); an IEnumerator result runs as a coroutine.
		internal static bool CallMessage(Component c, string name, object arg, bool hasArg)
		{
			var m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			if (hasArg && ps.Length == 0)
			{
				var m1 = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { arg?.GetType() ?? typeof(object) }, null);
				if (m1 != null) { m = m1; ps = m.GetParameters(); }
			}
			object[] args = null;
			if (ps.Length == 1)
			{
				var pt = ps[0].ParameterType;
				object v = hasArg ? arg : null;
				if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
				else if (v != null && !pt.IsInstanceOfType(v)) { try { v = Convert.ChangeType(v, pt); } catch { Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": argument type mismatch"); return true; } }
				args = new[] { v };
			}
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}

		// ---- types by simple name (views, AddComponent(string)) ----
		static Dictionary<string, Type> s_types;
		static int s_asmCount;
		internal static Type FindType(string name)
		{
			var asms = AppDomain.CurrentDomain.GetAssemblies();
			if (s_types == null || (asms.Length != s_asmCount && !s_types.ContainsKey(name)))
			{
				s_asmCount = asms.Length;
				s_types = new Dictionary<string, Type>();
				foreach (var a in asms)
				{
					Type[] ts;
					try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
					foreach (var t in ts)
						if (typeof(Component).IsAssignableFrom(t) && (!s_types.TryGetValue(t.Name, out var old) || (old.Namespace != null && t.Namespace == null)))
							s_types[t.Name] = t;
				}
			}
			return s_types.TryGetValue(name, out var r) ? r : null;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): GameObject, with its components, active flags, lookup and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_inScene, m_dontDestroy;
		Transform m_transform;
		string m_tag = "Untagged";

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (inScene) { m_inScene = true; EngineHost.s_objects.Add(this); }
		}
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) { foreach (var t in components) AddComponent(t); }

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
		public bool CompareTag(string t) => m_tag == t;
		public Scene scene => SceneManager.GetActiveScene();
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
		[Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value)
		{
			if (m_destroyed || value == m_activeSelf) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (!m_inScene) return;
			bool now = activeInHierarchy;
			if (was != now) { if (now) Activated(); else Deactivated(); }
		}
		[Obsolete] public void SetActiveRecursively(bool state) { foreach (var t in GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(state); }

		internal void Activated()
		{
			foreach (var c in m_components.ToArray())
				if (c is Behaviour b && !b.m_destroyed && activeInHierarchy) { b.EngineAwake(); if (activeInHierarchy) b.EngineEnable(); }
			foreach (var ch in m_transform.m_children.ToArray())
				if (ch.gameObject.m_activeSelf && activeInHierarchy) ch.gameObject.Activated();
		}
		internal void Deactivated()
		{
			foreach (var c in m_components.ToArray()) if (c is Behaviour b) b.EngineDisable(true);
			foreach (var ch in m_transform.m_children.ToArray()) if (ch.gameObject.m_activeSelf) ch.gameObject.Deactivated();
		}

		// A built tree (from Instantiate or a parent change) joins the scene: Awake/OnEnable after the whole tree is registered.
		internal void EnterScene()
		{
			var all = new List<GameObject>();
			Collect(all);
			foreach (var g in all)
			{
				if (g.m_inScene) continue;
				g.m_inScene = true;
				EngineHost.s_objects.Add(g);
				foreach (var c in g.m_components) if (c is Behaviour b) EngineHost.s_behaviours.Add(b);
			}
			if (activeInHierarchy) Activated();
		}
		void Collect(List<GameObject> all)
		{
			all.Add(this);
			foreach (var ch in m_transform.m_children) ch.gameObject.Collect(all);
		}

		internal void DestroyTree()
		{
			if (m_destroyed) return;
			var all = new List<GameObject>();
			Collect(all);
			if (m_inScene)
			{
				foreach (var g in all) if (g.activeInHierarchy) foreach (var c in g.m_components.ToArray()) if (c is Behaviour b) b.EngineDisable(true);
				foreach (var g in all) foreach (var c in g.m_components.ToArray()) if (c is Behaviour b) b.EngineDestroy();
			}
			var p = m_transform.m_parent;
			if (p != null) { p.m_children.Remove(m_transform); m_transform.m_parent = null; }
			foreach (var g in all)
			{
				g.m_destroyed = true;
				foreach (var c in g.m_components) c.m_destroyed = true;
			}
		}

		internal void RemoveComponent(Component c)
		{
			if (c is Transform) { DestroyTree(); return; }
			if (c is Behaviour b && m_inScene) { b.EngineDisable(true); b.EngineDestroy(); }
			m_components.Remove(c);
			c.m_destroyed = true;
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (m_inScene && c is Behaviour b)
			{
				EngineHost.s_behaviours.Add(b);
				if (activeInHierarchy) { b.EngineAwake(); if (activeInHierarchy && !b.m_destroyed) b.EngineEnable(); }
			}
			return c;
		}
		[Obsolete] public Component AddComponent(string className) => AddComponent(EngineHost.FindType(className));

		IEnumerable<Component> Live => m_components.Where(c => !c.m_destroyed);
		public T GetComponent<T>() { foreach (var c in Live) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => Live.FirstOrDefault(c => TypeNamed(c, type));
		static bool TypeNamed(Component c, string type) { for (var t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type || t.FullName == type) return true; return false; }
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Live.OfType<T>()); }
		public Component[] GetComponents(Type type) => Live.Where(type.IsInstanceOfType).ToArray();

		IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in m_transform.m_children.ToArray())
				if (!ch.m_destroyed && (includeInactive || ch.gameObject.m_activeSelf))
					foreach (var g in ch.gameObject.Descendants(includeInactive)) yield return g;
		}
		IEnumerable<GameObject> Ancestors(bool includeInactive)
		{
			for (var t = m_transform; t != null; t = t.m_parent) if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { foreach (var g in Descendants(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; } return default(T); }
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) => Descendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		public T GetComponentInParent<T>() { foreach (var g in Ancestors(false)) { var c = g.GetComponent<T>(); if (c != null) return c; } return default(T); }
		public Component GetComponentInParent(Type type) => Ancestors(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => Ancestors(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();

		// ---- messages ----
		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in Ancestors(false).ToArray()) any |= g.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in Descendants(false).ToArray()) any |= g.Deliver(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Deliver(string methodName, object value)
		{
			if (m_destroyed || (m_inScene && !activeInHierarchy)) return false;
			bool any = false;
			foreach (var c in m_components.ToArray())
				if (!c.m_destroyed) any |= EngineHost.CallMessage(c, methodName, value, true);
			return any;
		}

		// ---- lookup ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (var g in EngineHost.s_objects.ToArray())
			{
				if (g.m_destroyed || g.name != first || !g.activeInHierarchy || (rooted && g.m_transform.m_parent != null)) continue;
				if (slash < 0) return g;
				var t = g.m_transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => EngineHost.s_objects.FirstOrDefault(g => !g.m_destroyed && g.activeInHierarchy && g.m_tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.s_objects.Where(g => !g.m_destroyed && g.activeInHierarchy && g.m_tag == tag).ToArray();
		public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
	}
}

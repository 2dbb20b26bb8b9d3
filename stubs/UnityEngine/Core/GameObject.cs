// Stand-in for the Unity engine (UnityEngine): GameObject, with its components, active flags, lookup and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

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

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is kept here. Unity only allows layers 0 to 31 and reports an error for others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any tag string is accepted here, and null turns into "Untagged". Unity rejects tags that
		/// are not defined in the project.
		/// </summary>
		public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
		public bool CompareTag(string t) => m_tag == t;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_destroyed || value == m_activeSelf) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (!m_inScene) return;
			bool now = activeInHierarchy;
			if (was != now) { if (now) Activated(); else Deactivated(); }
		}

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

		IEnumerable<Component> Live => m_components.Where(c => !c.m_destroyed);
		public T GetComponent<T>() { foreach (var c in Live) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => Live.Where(type.IsInstanceOfType).ToArray();

		IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in m_transform.m_children.ToArray())
				if (!ch.m_destroyed && (includeInactive || ch.gameObject.m_activeSelf))
					foreach (var g in ch.gameObject.Descendants(includeInactive)) yield return g;
		}
		IEnumerable<GameObject> Ancestors()
		{
			for (var t = m_transform; t != null; t = t.m_parent) if (t.gameObject.activeInHierarchy) yield return t.gameObject;
		}

		public T GetComponentInChildren<T>() { foreach (var g in Descendants(false)) { var c = g.GetComponent<T>(); if (c != null) return c; } return default(T); }
		public Component GetComponentInChildren(Type type) => Descendants(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		public T GetComponentInParent<T>() { foreach (var g in Ancestors()) { var c = g.GetComponent<T>(); if (c != null) return c; } return default(T); }

		// ---- messages ----
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in Ancestors().ToArray()) any |= g.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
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
	}
}

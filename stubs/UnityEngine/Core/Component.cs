// Stand-in for the Unity engine (UnityEngine): Component and Behaviour (enabled state, OnEnable/OnDisable, EngineTick).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.transform;
		public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		/// <summary>
		/// An undefined tag just yields false here, whereas Unity reports an error for a tag that
		/// is not defined.
		/// </summary>
		public bool CompareTag(string t) => m_gameObject.CompareTag(t);

		internal virtual void ResetForCopy(GameObject owner) { m_gameObject = owner; m_destroyed = false; }

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
		public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type) => m_gameObject.GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		internal bool m_awoken, m_onEnabled, m_started;

		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_destroyed || m_gameObject == null || !m_gameObject.m_inScene || !m_gameObject.activeInHierarchy) return;
				if (value) { EngineAwake(); EngineEnable(); } else EngineDisable(false);
			}
		}
		public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy;

		// Called once a frame by the frame loop on every enabled Behaviour of an active GameObject, before Update.
		internal virtual void EngineTick() { }

		internal override void ResetForCopy(GameObject owner) { base.ResetForCopy(owner); m_awoken = m_onEnabled = m_started = false; }
		internal virtual void OnEngineMessage(string message) { }

		internal void EngineAwake()
		{
			if (m_awoken || m_destroyed) return;
			m_awoken = true;
			OnEngineMessage("Awake");
		}
		internal void EngineEnable()
		{
			if (!m_enabled || m_onEnabled || m_destroyed) return;
			m_onEnabled = true;
			OnEngineMessage("OnEnable");
		}
		internal virtual void EngineDisable(bool deactivated)
		{
			if (!m_onEnabled) return;
			m_onEnabled = false;
			OnEngineMessage("OnDisable");
		}
		internal virtual void EngineDestroy()
		{
			if (m_awoken) OnEngineMessage("OnDestroy");
		}
	}
}

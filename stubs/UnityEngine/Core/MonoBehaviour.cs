// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (lifecycle messages, coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal override void OnEngineMessage(string message) => EngineHost.CallMessage(this, message, null, false);
		internal override void EngineDisable(bool deactivated)
		{
			base.EngineDisable(deactivated);
			if (deactivated) StopAllCoroutines();
		}
		internal override void EngineDestroy()
		{
			base.EngineDestroy();
			StopAllCoroutines();
			foreach (var i in EngineHost.s_invokes) if (i.owner == this) i.cancelled = true;
		}

		public Coroutine StartCoroutine(IEnumerator routine) => StartRoutine(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineHost.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartRoutine(e, methodName);
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_destroyed || m_gameObject == null || !m_gameObject.m_inScene || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			EngineHost.s_coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName) { foreach (var c in Mine()) if (c.m_methodName == methodName) c.Finish(); }
		public void StopAllCoroutines() { foreach (var c in Mine()) c.Finish(); }
		Coroutine[] Mine() => EngineHost.s_coroutines.Where(c => c.m_owner == this && !c.m_done).ToArray();

		public void Invoke(string methodName, float time) => EngineHost.s_invokes.Add(new EngineHost.InvokeEntry { owner = this, name = methodName, at = Time.timeAsDouble + time });
		public void CancelInvoke(string methodName) { foreach (var i in EngineHost.s_invokes) if (i.owner == this && i.name == methodName) i.cancelled = true; }

	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone => m_done;
		/// <summary>
		/// Progress jumps straight from 0 to 1 here. Unity reports fractional progress while a load
		/// runs.
		/// </summary>
		public float progress => m_done ? 1f : 0f;
		internal void Complete() => m_done = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly string m_methodName;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		object m_wait;
		double m_until;
		int m_frame;
		List<Coroutine> m_waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			m_owner = owner; m_methodName = methodName;
			m_stack.Push(root);
		}

		internal void Finish()
		{
			if (m_done) return;
			m_done = true;
			m_stack.Clear();
			if (m_waiters != null) foreach (var w in m_waiters.ToArray()) if (!w.m_done && w.m_wait == this) w.Step();
		}

		// Whether the instruction it waits on is over; endOfFrame tells which phase of the frame asks.
		internal bool Ready(bool endOfFrame)
		{
			if (m_done) return false;
			if (m_wait is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= m_frame;
			if (endOfFrame) return false;
			switch (m_wait)
			{
				case WaitForSeconds _: return Time.frameCount > m_frame && Time.timeAsDouble >= m_until - 1e-6;
				case Coroutine c: return c.m_done;
				case AsyncOperation op: return op.isDone;
				default: return Time.frameCount > m_frame;
			}
		}

		internal void Step()
		{
			while (!m_done)
			{
				if (Object.IsNull(m_owner)) { Finish(); return; }
				var top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(); return; }
				if (m_done) return;
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { Finish(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
				if (y is Coroutine c && c.m_done) continue;
				if (y is AsyncOperation op && op.isDone) continue;
				m_wait = y;
				m_frame = Time.frameCount;
				if (y is WaitForSeconds ws) m_until = Time.timeAsDouble + ws.m_Seconds;
				else if (y is WaitForEndOfFrame && EngineHost.s_inEndOfFrame) m_frame++;
				else if (y is Coroutine cw) (cw.m_waiters ??= new List<Coroutine>()).Add(this);
				return;
			}
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (lifecycle messages, coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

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
			CancelInvoke();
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
		[Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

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

		public void StopCoroutine(IEnumerator routine) { foreach (var c in Mine()) if (c.m_root == routine) c.Finish(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_owner == this) routine.Finish(); }
		public void StopCoroutine(string methodName) { foreach (var c in Mine()) if (c.m_methodName == methodName) c.Finish(); }
		public void StopAllCoroutines() { foreach (var c in Mine()) c.Finish(); }
		Coroutine[] Mine() => EngineHost.s_coroutines.Where(c => c.m_owner == this && !c.m_done).ToArray();

		public void Invoke(string methodName, float time) => EngineHost.s_invokes.Add(new EngineHost.InvokeEntry { owner = this, name = methodName, at = Time.timeAsDouble + time, rate = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.s_invokes.Add(new EngineHost.InvokeEntry { owner = this, name = methodName, at = Time.timeAsDouble + time, rate = repeatRate });
		public void CancelInvoke() { foreach (var i in EngineHost.s_invokes) if (i.owner == this) i.cancelled = true; }
		public void CancelInvoke(string methodName) { foreach (var i in EngineHost.s_invokes) if (i.owner == this && i.name == methodName) i.cancelled = true; }
		public bool IsInvoking() => EngineHost.s_invokes.Any(i => i.owner == this && !i.cancelled);
		public bool IsInvoking(string methodName) => EngineHost.s_invokes.Any(i => i.owner == this && !i.cancelled && i.name == methodName);

		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double m_until;
		public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartupAsDouble + time; }
		public override bool keepWaiting => Time.realtimeSinceStartupAsDouble < m_until;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_pred;
		public WaitUntil(Func<bool> predicate) { m_pred = predicate; }
		public override bool keepWaiting => !m_pred();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_pred;
		public WaitWhile(Func<bool> predicate) { m_pred = predicate; }
		public override bool keepWaiting => m_pred();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal float m_progress;
		public bool isDone => m_done;
		public float progress => m_done ? 1f : m_progress;
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;
		internal void Complete() { m_done = true; m_progress = 1f; completed?.Invoke(this); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_methodName;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		object m_wait;
		double m_until;
		int m_frame;
		List<Coroutine> m_waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			m_owner = owner; m_root = root; m_methodName = methodName;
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

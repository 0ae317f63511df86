// Stand-in for Unity's yield instructions, Coroutine handles and AsyncOperation (headless engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A handler added after Finish is never called in this stub; Unity calls a handler added after
	/// completion at once.
	/// </summary>
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal int waitKind;   // 0 next frame, 1 scaled seconds, 2 realtime seconds, 3 end of frame, 4 coroutine, 5 async operation
		internal double until;
		internal int yieldFrame;
		internal bool yieldEof;
		internal Coroutine() { }
	}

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
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		internal float m_Seconds;
		public float waitTime { get { return m_Seconds; } set { m_Seconds = value; } }
		public WaitForSecondsRealtime(float time) { m_Seconds = time; }
		// The engine waits for it directly on the unscaled clock.
		public override bool keepWaiting { get { return false; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		internal float m_Progress;
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : m_Progress; } }
		public bool allowSceneActivation { get; set; }
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		public AsyncOperation() { allowSceneActivation = true; }
		internal void Finish()
		{
			m_Done = true; m_Progress = 1f;
			if (completed != null) completed(this);
		}
	}
}

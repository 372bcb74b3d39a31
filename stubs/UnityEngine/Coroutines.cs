// Stands in for Unity's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForFixedUpdate, ...).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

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
		public bool isDone { get; internal set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Coroutines.Phase phase;
		internal object waitFor;
		internal double until;
		internal int frame, fixedStep;
	}

	internal static class Coroutines
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
		{
			var co = new Coroutine { owner = mb };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour mb)
		{
			foreach (Coroutine co in running.Where(c => c.owner == (object)mb).ToList()) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			co.stack.Clear();
			running.Remove(co);
		}

		/// Runs co until its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) Finish(co);
					continue;
				}
				object y = top.Current;
				co.waitFor = y;
				co.frame = Engine.frameCount;
				co.fixedStep = Engine.fixedCount;
				co.phase = Phase.Update;
				if (y is WaitForSeconds ws) co.until = Engine.time + ws.seconds;
				else if (y is WaitForFixedUpdate) co.phase = Phase.Fixed;
				else if (y is WaitForEndOfFrame) co.phase = Phase.EndOfFrame;
				else if (y is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				return;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			if (co.phase != phase) return false;
			switch (phase)
			{
				case Phase.Fixed: return co.fixedStep < Engine.fixedCount;
				case Phase.EndOfFrame: return true;
			}
			switch (co.waitFor)
			{
				case WaitForSeconds _: return co.frame < Engine.frameCount && Engine.time >= co.until - 1e-7;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				default: return co.frame < Engine.frameCount;
			}
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine co in running.ToList())
			{
				if (co.done) continue;
				if (co.owner == null) { Finish(co); continue; }
				if (Ready(co, phase)) Advance(co);
			}
		}
	}
}

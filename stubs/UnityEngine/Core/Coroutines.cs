// Stand-in for Unity's coroutine scheduler: IEnumerators resumed by the player loop on null, WaitForSeconds, WaitForEndOfFrame, WaitUntil, AsyncOperation, nested routines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal double resumeTime;
		internal int yieldFrame;
		internal bool finished;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitUntil : YieldInstruction
	{
		internal Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}
	}

	static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			if (routine == null) {
				co.finished = true;
				return co;
			}
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine)
		{
			foreach (Coroutine c in running) {
				if ((object)c.owner == (object)owner && ((co != null && c == co) || (routine != null && c.routine == routine))) {
					c.finished = true;
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running) {
				if ((object)c.owner == (object)owner) {
					c.finished = true;
				}
			}
		}

		internal static void Clear()
		{
			running.Clear();
		}

		// true when some live coroutine waits on a WaitUntil (onlyUnmet: one whose condition is not met yet)
		internal static bool AnyWaitingUntil(bool onlyUnmet)
		{
			foreach (Coroutine c in running) {
				WaitUntil w = c.waitingOn as WaitUntil;
				if (!c.finished && w != null && c.owner && c.owner.gameObject.activeInHierarchy && (!onlyUnmet || !w.predicate())) {
					return true;
				}
			}
			return false;
		}

		// resumes every coroutine whose wait is over; endOfFrame picks the ones waiting on WaitForEndOfFrame
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in new List<Coroutine>(running)) {
				if (co.finished) {
					continue;
				}
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) {
					co.finished = true;
					continue;
				}
				// a routine that yielded during this frame waits at least for the next one (but for WaitForEndOfFrame)
				if ((co.waitingOn is WaitForEndOfFrame) != endOfFrame || (!endOfFrame && co.yieldFrame == Time.frameCount) || !Ready(co)) {
					continue;
				}
				Advance(co);
			}
			running.RemoveAll(c => c.finished);
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitingOn;
			if (w == null || w is WaitForEndOfFrame) {
				return true;
			}
			if (w is WaitForSeconds) {
				return Time.clock >= co.resumeTime - 1E-06;
			}
			if (w is WaitUntil) {
				return ((WaitUntil)w).predicate();
			}
			if (w is Coroutine) {
				return ((Coroutine)w).finished;
			}
			if (w is AsyncOperation) {
				return ((AsyncOperation)w).isDone;
			}
			return true;
		}

		// runs the routine up to its next yield that has to wait
		static void Advance(Coroutine co)
		{
			co.waitingOn = null;
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					co.finished = true;
					return;
				}
				if (co.finished) {
					return;
				}
				if (!more) {
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) {
					co.stack.Push((IEnumerator)y);
					continue;
				}
				co.waitingOn = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds) {
					co.resumeTime = Time.clock + ((WaitForSeconds)y).seconds;
				}
				return;
			}
			co.finished = true;
		}
	}
}

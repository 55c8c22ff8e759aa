// Stand-in for UnityEngine.Coroutine (a running IEnumerator, stepped by Engine.Frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		private Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private Coroutine waiter;
		private object wait;
		private int yieldFrame;
		private float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame || endOfFrame)
			{
				return wait is WaitForEndOfFrame && endOfFrame;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).done;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			return Time.frameCount > yieldFrame && (!(wait is WaitForSeconds) || Time.time >= resumeTime);
		}

		// Runs until the next yield; a yielded IEnumerator runs nested.
		internal void Step()
		{
			if (done)
			{
				return;
			}
			while (stack.Count > 0 && !done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				wait = top.Current;
				if (wait is IEnumerator)
				{
					stack.Push((IEnumerator)wait);
					continue;
				}
				if (wait is Coroutine)
				{
					if (((Coroutine)wait).done)
					{
						continue;
					}
					((Coroutine)wait).waiter = this;
				}
				yieldFrame = Time.frameCount;
				if (wait is WaitForSeconds)
				{
					resumeTime = Time.time + ((WaitForSeconds)wait).seconds;
				}
				return;
			}
			done = true;
			// A coroutine waiting on this one goes on in the same frame.
			if (waiter != null && !waiter.done && waiter.wait == this && !ReferenceEquals(waiter.owner, null) && !waiter.owner.wasDestroyed)
			{
				waiter.Step();
			}
		}
	}
}

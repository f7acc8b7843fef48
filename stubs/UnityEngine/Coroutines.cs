// Part of the stand-in engine: runs coroutines as Unity does. StartCoroutine runs the body up to its
// first yield; then the loop resumes it after Update (null: next frame; WaitForSeconds: scaled time;
// a Coroutine, AsyncOperation or CustomYieldInstruction: when it is done) or at the end of the frame
// (WaitForEndOfFrame). A coroutine stops with its object, not when its component is disabled.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class Coroutines
	{
		private static readonly List<Coroutine> Running = new List<Coroutine>();

		internal static void Clear()
		{
			Running.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			var coroutine = new Coroutine(owner, routine);
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				coroutine.finished = true;
				return coroutine;
			}
			Running.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
		{
			if (coroutine != null)
			{
				Finish(coroutine);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var coroutine in Running.Where(c => ReferenceEquals(c.owner, owner)).ToList())
			{
				Finish(coroutine);
			}
		}

		private static void Finish(Coroutine coroutine)
		{
			coroutine.finished = true;
			Running.Remove(coroutine);
		}

		private static void Step(Coroutine coroutine)
		{
			bool more;
			try
			{
				more = coroutine.routine.MoveNext();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || coroutine.finished)
			{
				Finish(coroutine);
				return;
			}
			object current = coroutine.routine.Current;
			coroutine.waitingFor = current;
			coroutine.yieldedFrame = Time.frameCount;
			if (current is WaitForSeconds wait)
			{
				coroutine.resumeTime = Time.time + wait.seconds;
			}
			else if (current is IEnumerator nested && !(current is CustomYieldInstruction))
			{
				coroutine.waitingFor = Start(coroutine.owner, nested);
			}
		}

		private static bool IsReady(Coroutine coroutine)
		{
			switch (coroutine.waitingFor)
			{
				case WaitForEndOfFrame _:
					return false;
				case WaitForSeconds _:
					return Time.frameCount > coroutine.yieldedFrame && Time.time >= coroutine.resumeTime;
				case Coroutine other:
					return other.finished;
				case AsyncOperation operation:
					return operation.isDone;
				case CustomYieldInstruction custom:
					return !custom.keepWaiting;
				default:
					return Time.frameCount > coroutine.yieldedFrame;
			}
		}

		// Resumes every coroutine whose wait is over (after Update).
		internal static void Resume()
		{
			foreach (var coroutine in Running.ToList())
			{
				if (coroutine.finished)
				{
					continue;
				}
				if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
				{
					Finish(coroutine);
					continue;
				}
				if (IsReady(coroutine))
				{
					Step(coroutine);
				}
			}
		}

		// Resumes the coroutines that wait for the end of this frame.
		internal static void ResumeEndOfFrame()
		{
			foreach (var coroutine in Running.ToList())
			{
				if (!coroutine.finished && coroutine.waitingFor is WaitForEndOfFrame)
				{
					if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
					{
						Finish(coroutine);
						continue;
					}
					Step(coroutine);
				}
			}
		}
	}
}

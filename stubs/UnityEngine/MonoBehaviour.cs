// Stand-in for Unity's UnityEngine.MonoBehaviour: a scripted component with coroutines. Its messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, ...) are sent by the engine loop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal bool startPending;
		internal bool messagesResolved;
		internal System.Action update;
		internal System.Action lateUpdate;
		internal System.Action onGUI;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(this, routine);
		}

		// Unity stops a coroutine by name only when it was started by name; none is here.
		public void StopCoroutine(string methodName)
		{
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}

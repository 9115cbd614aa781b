// Stand-in for Unity's MonoBehaviour: a script run by the player loop, with its coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal bool awoken;

		[NonSerialized]
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(this, routine, null);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, null, routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}
	}
}

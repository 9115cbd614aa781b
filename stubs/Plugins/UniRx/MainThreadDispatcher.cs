// Stand-in for UniRx's MainThreadDispatcher: a MonoBehaviour kept across scenes that runs UniRx's coroutines on the player loop.
using System.Collections;
using UnityEngine;

namespace UniRx
{
	public class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null) {
					GameObject owner = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(owner);
					instance = owner.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		internal static Coroutine Run(IEnumerator routine)
		{
			return Instance.StartCoroutine(routine);
		}

		internal static void Stop(Coroutine routine)
		{
			if (instance != null && routine != null) {
				instance.StopCoroutine(routine);
			}
		}
	}
}

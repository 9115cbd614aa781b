// Stand-in for Unity's UnityEvent and UnityAction: listeners added at run time, called in order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized]
		List<UnityAction> listeners;

		List<UnityAction> Listeners
		{
			get
			{
				if (listeners == null) {
					listeners = new List<UnityAction>();
				}
				return listeners;
			}
		}

		public void AddListener(UnityAction call)
		{
			Listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			Listeners.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in Listeners.ToArray()) {
				call();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		[NonSerialized]
		List<UnityAction<T0>> listeners;

		List<UnityAction<T0>> Listeners
		{
			get
			{
				if (listeners == null) {
					listeners = new List<UnityAction<T0>>();
				}
				return listeners;
			}
		}

		public void AddListener(UnityAction<T0> call)
		{
			Listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			Listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Listeners.ToArray()) {
				call(arg0);
			}
		}
	}
}

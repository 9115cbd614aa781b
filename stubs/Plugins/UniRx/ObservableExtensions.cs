// Stand-in for UniRx's subscription helpers: Subscribe with or without an action, and AddTo (dispose when a component's object is destroyed).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source)
		{
			return source.Subscribe(new AnonymousObserver<T>(_ => { }, Rethrow, () => { }));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, Rethrow, () => { }));
		}

		static void Rethrow(Exception e)
		{
			throw e;
		}
	}

	public static class DisposableExtensions
	{
		/// <summary>
		/// component の GameObject が破棄されたら disposable を破棄する
		/// </summary>
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			if (component == null) {
				disposable.Dispose();
				return disposable;
			}
			ObservableDestroyTrigger trigger = component.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null) {
				trigger = component.gameObject.AddComponent<ObservableDestroyTrigger>();
			}
			trigger.Add(disposable);
			return disposable;
		}
	}

	public class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> disposables = new List<IDisposable>();

		internal void Add(IDisposable disposable)
		{
			// In this stub, a disposable added after OnDestroy has run is only put in the list.
			// UniRx's trigger disposes such a late addition at once.
			disposables.Add(disposable);
		}

		void OnDestroy()
		{
			foreach (IDisposable disposable in disposables.ToArray()) {
				disposable.Dispose();
			}
			disposables.Clear();
		}
	}
}

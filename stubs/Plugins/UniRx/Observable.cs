// Stand-in for UniRx's Observable: FromCoroutine (run on the player loop) and the operators the game chains (SelectMany, Select, DistinctUntilChanged, Throttle, ThrottleFrame).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static class Observable
	{
		/// <summary>
		/// 購読されたらコルーチンを動かし、終わったら Unit を一つ流して完了する
		/// </summary>
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
		{
			return new AnonymousObservable<Unit>(observer => {
				AnonymousDisposable cancel = null;
				Coroutine running = null;
				cancel = new AnonymousDisposable(() => MainThreadDispatcher.Stop(running));
				running = MainThreadDispatcher.Run(RunCoroutine(coroutine(), observer, cancel));
				return cancel;
			});
		}

		static IEnumerator RunCoroutine(IEnumerator coroutine, IObserver<Unit> observer, AnonymousDisposable cancel)
		{
			// If the game's routine throws, the scheduler logs the exception and ends this whole
			// routine, so the observer gets neither OnError nor OnCompleted. UniRx's FromCoroutine
			// instead passes the exception on to OnError.
			yield return coroutine;
			if (cancel.IsDisposed) {
				yield break;
			}
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, IEnumerator coroutine)
		{
			return SelectManyCore(source, _ => FromCoroutine(() => coroutine));
		}

		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<IEnumerator> selector)
		{
			return SelectManyCore(source, _ => FromCoroutine(selector));
		}

		static IObservable<R> SelectManyCore<T, R>(IObservable<T> source, Func<T, IObservable<R>> selector)
		{
			return new AnonymousObservable<R>(observer => {
				CompositeDisposable subscriptions = new CompositeDisposable();
				int running = 1;
				Action done = () => {
					running--;
					if (running == 0) {
						observer.OnCompleted();
					}
				};
				subscriptions.Add(source.Subscribe(new AnonymousObserver<T>(x => {
					running++;
					subscriptions.Add(selector(x).Subscribe(new AnonymousObserver<R>(observer.OnNext, observer.OnError, done)));
				}, observer.OnError, done)));
				return subscriptions;
			});
		}

		public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector)
		{
			return new AnonymousObservable<R>(observer =>
				source.Subscribe(new AnonymousObserver<T>(x => observer.OnNext(selector(x)), observer.OnError, observer.OnCompleted)));
		}

		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
		{
			return new AnonymousObservable<T>(observer => {
				bool hasLast = false;
				T last = default(T);
				return source.Subscribe(new AnonymousObserver<T>(x => {
					if (hasLast && EqualityComparer<T>.Default.Equals(last, x)) {
						return;
					}
					hasLast = true;
					last = x;
					observer.OnNext(x);
				}, observer.OnError, observer.OnCompleted));
			});
		}

		/// <summary>
		/// 値が dueTime (シミュレーション時間) の間途絶えたら最後の値を流す
		/// </summary>
		public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return ThrottleCore(source, () => Wait((float)dueTime.TotalSeconds));
		}

		/// <summary>
		/// 値が frameCount フレームの間途絶えたら最後の値を流す
		/// </summary>
		public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount)
		{
			return ThrottleCore(source, () => WaitFrames(frameCount));
		}

		static IEnumerator Wait(float seconds)
		{
			yield return new WaitForSeconds(seconds);
		}

		static IEnumerator WaitFrames(int frameCount)
		{
			for (int i = 0; i < frameCount; i++) {
				yield return null;
			}
		}

		static IObservable<T> ThrottleCore<T>(IObservable<T> source, Func<IEnumerator> wait)
		{
			return new AnonymousObservable<T>(observer => {
				long id = 0;
				bool hasValue = false;
				T latest = default(T);
				IDisposable subscription = source.Subscribe(new AnonymousObserver<T>(x => {
					id++;
					long current = id;
					hasValue = true;
					latest = x;
					MainThreadDispatcher.Run(After(wait(), () => {
						if (current == id && hasValue) {
							hasValue = false;
							observer.OnNext(latest);
						}
					}));
				}, e => {
					id++;
					observer.OnError(e);
				}, () => {
					id++;
					if (hasValue) {
						hasValue = false;
						observer.OnNext(latest);
					}
					observer.OnCompleted();
				}));
				return new AnonymousDisposable(() => {
					id++;
					subscription.Dispose();
				});
			});
		}

		static IEnumerator After(IEnumerator wait, Action action)
		{
			yield return wait;
			action();
		}
	}
}

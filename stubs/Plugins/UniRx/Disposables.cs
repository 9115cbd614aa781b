// Stand-in for UniRx's disposables and observer/observable plumbing: subscriptions made from delegates.
using System;
using System.Collections.Generic;

namespace UniRx
{
	class AnonymousDisposable : IDisposable
	{
		Action dispose;

		public AnonymousDisposable(Action dispose)
		{
			this.dispose = dispose;
		}

		public bool IsDisposed
		{
			get { return dispose == null; }
		}

		public void Dispose()
		{
			Action d = dispose;
			dispose = null;
			if (d != null) {
				d();
			}
		}
	}

	class CompositeDisposable : IDisposable
	{
		readonly List<IDisposable> items = new List<IDisposable>();
		bool disposed;

		public void Add(IDisposable item)
		{
			// A null item is kept here and fails only when Dispose reaches it, while UniRx's
			// CompositeDisposable throws ArgumentNullException from Add.
			if (disposed) {
				item.Dispose();
			} else {
				items.Add(item);
			}
		}

		public void Dispose()
		{
			if (disposed) {
				return;
			}
			disposed = true;
			foreach (IDisposable item in items.ToArray()) {
				item.Dispose();
			}
			items.Clear();
		}
	}

	class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;
		bool stopped;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			if (!stopped) {
				onNext(value);
			}
		}

		public void OnError(Exception error)
		{
			if (!stopped) {
				stopped = true;
				onError(error);
			}
		}

		public void OnCompleted()
		{
			if (!stopped) {
				stopped = true;
				onCompleted();
			}
		}
	}

	class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
		{
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return subscribe(observer);
		}
	}
}

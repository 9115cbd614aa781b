// Stand-in for UniRx's ReactiveProperty<T> and its typed forms: a value that tells its subscribers the current value and every change.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class ReactiveProperty<T> : IObservable<T>
	{
		T value;
		readonly List<IObserver<T>> observers = new List<IObserver<T>>();

		public ReactiveProperty(T initialValue)
		{
			value = initialValue;
		}

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) {
					return;
				}
				this.value = value;
				foreach (IObserver<T> observer in observers.ToArray()) {
					observer.OnNext(value);
				}
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observers.Add(observer);
			observer.OnNext(value);
			return new AnonymousDisposable(() => observers.Remove(observer));
		}

		public override string ToString()
		{
			return value == null ? "(null)" : value.ToString();
		}
	}

	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty(bool initialValue) : base(initialValue)
		{
		}
	}

	public class StringReactiveProperty : ReactiveProperty<string>
	{
		public StringReactiveProperty(string initialValue) : base(initialValue)
		{
		}
	}

	public class FloatReactiveProperty : ReactiveProperty<float>
	{
		public FloatReactiveProperty(float initialValue) : base(initialValue)
		{
		}
	}
}

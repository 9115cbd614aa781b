// Stand-in for UniRx's uGUI helpers: a Button's clicks and a Slider's values as observables.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return new AnonymousObservable<Unit>(observer => {
				UnityAction listener = () => observer.OnNext(Unit.Default);
				button.onClick.AddListener(listener);
				return new AnonymousDisposable(() => button.onClick.RemoveListener(listener));
			});
		}

		/// <summary>
		/// 今の値と、以後変わるたびの値を流す
		/// </summary>
		public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
		{
			return new AnonymousObservable<float>(observer => {
				UnityAction<float> listener = observer.OnNext;
				observer.OnNext(slider.value);
				slider.onValueChanged.AddListener(listener);
				return new AnonymousDisposable(() => slider.onValueChanged.RemoveListener(listener));
			});
		}
	}
}

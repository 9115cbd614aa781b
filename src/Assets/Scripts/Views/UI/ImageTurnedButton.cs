/*
 * Shows an on/off state by setting the turnedOn sprite as the override on the turnedOff Image
 * while on, and clearing the override while off. The state lives in a ReactiveProperty created in
 * Awake from turnedOnAtFirst. An optional Button applies turningRuleForButton on each click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using Selririx.Framework;

namespace Selririx.Moefan.Views.UI {
	public class ImageTurnedButton : SelririxMonoBehaviour {
		public enum ImageTurningRule {
			AlwaysOn,
			AlwaysOff,
			Toggle,
            None,
		}

		
		public Image turnedOff;
		public Sprite turnedOn;
		public bool turnedOnAtFirst;
		public Button maybeButton;
		public ImageTurningRule turningRuleForButton = ImageTurningRule.None;


		private ReactiveProperty<bool> isTurnedOn;

		public event Action<bool> onToggle = delegate(bool e) {};
		
		public bool IsTurnedOn { 
			get {
				return this.isTurnedOn.Value;
			}
			set {
				this.isTurnedOn.Value = value;
			}
		}
		
		void Awake () {
			this.isTurnedOn = new ReactiveProperty<bool> (turnedOnAtFirst);
		}
		
		void Start () {
			if (this.maybeButton != null) {
				// onToggle fires on every click, even with rule None or when the value did not
				// change.
				this.maybeButton.OnClickAsObservable ()
					.Subscribe (_ => {
					switch(turningRuleForButton) {
					case ImageTurningRule.AlwaysOn:
								this.IsTurnedOn = true;
								break;
					case ImageTurningRule.AlwaysOff:
								this.IsTurnedOn = false;
								break;
					case ImageTurningRule.Toggle:
								this.IsTurnedOn = !this.IsTurnedOn;
								break;
					}
					this.onToggle (this.IsTurnedOn);
				});
			}
			
			// Subscribing emits the current value at once, so the starting sprite is applied in
			// Start.
			this.isTurnedOn.DistinctUntilChanged ()
				.Subscribe (on => {
					this.turnedOff.overrideSprite = on ? this.turnedOn : null;
				});
		}
	}
}

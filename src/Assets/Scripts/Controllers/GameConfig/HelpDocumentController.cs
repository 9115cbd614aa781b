/*
 * One help title or description line: Initialize sets its text, mirrored into textField and the
 * Text on this object, and IsOpened activates or deactivates the whole GameObject.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.GameConfig
{
	public class HelpDocumentController : SelririxMonoBehaviour
	{
		public Text textField;
	
		private BoolReactiveProperty isOpened;
		public bool IsOpened {
			get {
				return isOpened.Value;
			}
			set {
				isOpened.Value = value;
			}
		}
		private StringReactiveProperty text;
	
		private Text sizeFitDummyText;
	
		void Awake ()
		{
			isOpened = new BoolReactiveProperty (true);
			text = new StringReactiveProperty (String.Empty);
			sizeFitDummyText = GetComponent<Text> ();
		}
	
		void Start ()
		{
			// Subscribing emits the current value, so state and text set before Start are applied
			// here.
			isOpened.DistinctUntilChanged ().Subscribe (isOpened => gameObject.SetActive (isOpened));
			text.DistinctUntilChanged ().Subscribe (text => {
				sizeFitDummyText.text = text;
				textField.text = text;
			});
		}
	
		public void Initialize (string text)
		{
			this.text.Value = text;
		}
	}
}

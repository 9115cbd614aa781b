/*
 * Label button that shows a text and, on click, passes that same text to each listener added
 * through AddListener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.GameConfig
{
	public class HelpTextButton : SelririxMonoBehaviour
	{
		/// <summary>
		/// Starts with an empty handler, so OnClick with no listener does nothing instead of
		/// hitting a null event.
		/// </summary>
		private event Action<string> onClick = _ => {};

		private string label;

		public void SetText (string text)
		{
			label = text;
			GetComponentInChildren<Text>().text = label;
		}
		
		public void OnClick ()
		{
			onClick (label);
		}

		public void AddListener(Action<string> onClick)
		{
			this.onClick += onClick;
		}
	}
}

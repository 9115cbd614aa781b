/*
 * Fades the story screen through a GlobalFadeController and remembers the fade-out colour, which
 * starts as white in Awake. SetColor stores the colour and applies it at once with a zero-length
 * fade-out, and later FadeOut calls reuse it.
 */
using Selririx.Framework;
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Common.Story
{
	public class StoryScreeenController : SelririxMonoBehaviour
	{
		public GlobalFadeController globalFadeController;

		private Color color;

		public void Awake()
		{
			color = Color.white;
		}

		public void SetColor(Color color)
		{
			this.color = color;
			// A zero-second fade-out fills the screen with the new colour immediately.
			this.FadeOut(0, color, null);
		}

		public void FadeIn(float time, Action callback = null)
		{
			this.globalFadeController.FadeIn(time, callback);
		}

		public void FadeOut(float time, Action callback = null)
		{
			this.FadeOut(time, color, callback);
		}

		private void FadeOut(float time, Color color, Action callback)
		{
			this.globalFadeController.FadeOut(time, color, callback);
		}

		public void FadeReset()
		{
			this.globalFadeController.FadeReset();
		}
	}
}

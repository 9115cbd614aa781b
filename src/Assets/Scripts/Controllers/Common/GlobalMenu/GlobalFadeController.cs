/*
 * Fades a UI Image in and out through the "FadeIn" and "FadeOut" tween groups, setting the image's
 * starting alpha and enabling it before each tween plays. FadeIn starts the image opaque and
 * disables it when the tween ends. FadeOut starts it transparent and leaves it enabled. IsFadeOut
 * records which of the two was requested last, and FadeReset returns the image to transparent and
 * disabled.
 */
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {

public class GlobalFadeController : SelririxMonoBehaviour {
	private BasicTweenPlayer tweenPlayer;
	private UIImageAlphaCurveTween fadeInTween;
	private UIImageAlphaCurveTween fadeOutTween;
	private Image image;

	public bool IsFadeOut { get; set; }

	private void Awake () {
		image = GetComponent<Image>();
		tweenPlayer = GetComponent<BasicTweenPlayer>();
        fadeInTween = gameObject.FindComponent<UIImageAlphaCurveTween>(c => c.group == "FadeIn");
        fadeOutTween = gameObject.FindComponent<UIImageAlphaCurveTween>(c => c.group == "FadeOut");

		// Starts transparent white and disabled, so the image blocks nothing until the first fade.
		image.color = ChangeAlpha(Color.white,0);
		image.enabled = false;
	} 

	public void FadeIn (float time, Action callback = null)
	{
		// Keeps the current RGB, so a fade-in reuses the color of the last fade-out.
		FadeIn(time,image.color,callback);
	}

	public void FadeIn (float time, Color color, Action callback = null)
	{
		IsFadeOut = false;

		// The duration is written into the tween before each play, so every call can use its own
		// time.
		fadeInTween.time = time;
		image.color = ChangeAlpha(color,1);
		image.enabled = true;
		tweenPlayer.Play("FadeIn", delegate {
			image.enabled = false;
			if(callback != null) {
				callback();
			}
		});
	}

	public void FadeOut (float time, Action callback = null)
	{
		FadeOut(time, Color.white, callback);
	}

	public void FadeOut (float time, Color color)
	{
		FadeOut(time,color,null);
	}

	public void FadeOut (float time, Color color, Action callback)
	{
		IsFadeOut = true;

		fadeOutTween.time = time;
		image.color = ChangeAlpha(color,0);
		image.enabled = true;
		// With zero duration the tween is skipped: the image becomes opaque at once and the
		// callback runs synchronously, before FadeOut returns.
		if(Mathf.Approximately(time,0)) {
			//Tween 再生できないようなので
			image.color = ChangeAlpha(color,1);
			if(callback != null) {
				callback();
			}
			return;
		}
		tweenPlayer.Play("FadeOut", delegate {
			if(callback != null) {
				callback();
			}
		});
	}

	private Color ChangeAlpha (Color color, float alpha)
	{
		var c = color;
		c.a = alpha;
		return c;
	}

	public void FadeReset ()
	{
		// Keeps the RGB and clears only alpha and visibility.
		image.color = ChangeAlpha(image.color,0);
		image.enabled = false;
	}
}
}

/*
 * Shows and hides a gray panel with the "FadeIn" and "FadeOut" tweens, tracking the intended state
 * in a flag that is set as soon as a fade starts. Hide keeps the object active until its fade-out
 * finishes, while SetDisplay snaps both the flag and the object's active state with no animation.
 */
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
public class GrayPanelController : SelririxMonoBehaviour {
	private bool display = false;
	private BasicTweenPlayer player;
	
	private void Awake () {
		player = GetComponent<BasicTweenPlayer>();
	}

	private void Start () {
	}

	private void Update () {
	}

	public void Toggle ()
	{
		if(display) {
			Hide();
		} else {
			Show();
		}
	}
	
	public void Hide ()
	{
		// Reactivated first so that the fade-out can play even after SetDisplay(false), and
		// StopCurrent stops any fade already running.
		gameObject.SetActive(true);
		player.StopCurrent();
		player.Play("FadeOut", delegate {
			gameObject.SetActive(false);
		});
		display = false;
	}
	
	public void Show ()
	{
		gameObject.SetActive(true);
		player.StopCurrent();
		player.Play("FadeIn", delegate {
		});
		display = true;
	}

	public bool IsDisplay ()
	{
		return display;
	}
	
	public void SetDisplay (bool display)
	{
		this.display = display;
		gameObject.SetActive(display);
	}
}
}

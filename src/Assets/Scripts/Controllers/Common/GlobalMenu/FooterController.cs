/*
 * Slides a footer bar between a shown and a hidden local position with the "In" and "Out" tween
 * groups, keeps one of its child buttons focused to match the current menu layout, and shows a
 * badge with the friend petition count. Awake must run before the other methods, because it caches
 * the tween player, reads the hidden position from the "Out" move tween and collects the child
 * ButtonControllers. Toggle animates the footer and flips the display flag at once, while
 * SetDisplay snaps it into place with no animation. Layout2ButtonName maps layouts to button names
 * for both focusing buttons and querying focus.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;
using System;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {

public class FooterController : SelririxMonoBehaviour {
	/// <summary>
	/// Local position that SetDisplay(true) snaps the footer to.
	/// </summary>
	private Vector3 showPosition = new Vector3(0,0,0);
	/// <summary>
	/// Filled in Awake from the target of the "Out" move tween.
	/// </summary>
	private Vector3 hidePosition;
	private BasicTweenPlayer player;
	/// <summary>
	/// Holds the target state, not the animated one: Toggle sets it as soon as a tween starts, so
	/// IsDisplayed already reports the new state while the footer is still moving.
	/// </summary>
	private bool display = false;

	public GameObject BadgeObject;
	public Text userFriendReceivedPetitionCountText;

	private ButtonController[] footerButtons;

	public bool IsDisplayed {
		get { return display; }
	}

	private void Awake () {
		player = GetComponent<BasicTweenPlayer>();

		hidePosition = GetHidePosition(gameObject);
		// The buttons are collected once here, so SetButtonActive and IsActiveButton never see
		// buttons added later.
		footerButtons = gameObject.GetComponentsInChildren<ButtonController>();
	}

	private void Start () {
	}

	private void Update () {
	}

	public void StopToggle ()
	{
		player.StopCurrent();
	}

	public void Toggle (Action callback)
	{
		// The sound plays and the tween starts before the flag flips, and the callback runs only
		// when the tween finishes.
		if(display) {
			AudioManager.PlayForSE(SEKey.HomeMenuButtonDisappear);
			player.Play("Out",delegate {
				callback();
			});
			display = false;
		} else {
			AudioManager.PlayForSE(SEKey.HomeMenuButtonAppear);
			player.Play("In",delegate {
				callback();
			});
			display = true;
		}
	}

	public void SetActive (bool active)
	{
		gameObject.SetActive(active);
	}

	public void SetDisplay (bool display)
	{
		this.display = display;
		if(display) {
			transform.localPosition = showPosition;
		} else {
			transform.localPosition = hidePosition;
		}
	}

	/// <summary>
	/// Returns the position of the first VectorMoveToTween in group "Out". With none it falls back
	/// to zero, which equals showPosition, so hiding would not move the footer.
	/// </summary>
	private Vector3 GetHidePosition (GameObject gameObject)
	{
		var tweens = gameObject.GetComponents<VectorMoveToTween>();
		foreach(var tween in tweens) {
			if(tween.group == "Out") {
				return tween.position;
			}
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Every listed layout focuses its button, None leaves focus unchanged, and any other value
	/// throws.
	/// </summary>
	public void SetButtonActive(GlobalMenuManager.Layout layout)
	{
		switch (layout) {
            case GlobalMenuManager.Layout.Home:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.Quest:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.Date:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.MonsterList:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.Shop:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.Gacha:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.Friend:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.Notice:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.SerialCode:SetButtonColor (layout); break;
			case GlobalMenuManager.Layout.None:break;
			default:throw new InvalidOperationException(); 
		}
	}

	/// <summary>
	/// SerialCode maps to "HomeButton", so it focuses the same button as Home. Layouts with no
	/// case, such as None, give an empty Option, and callers then do nothing.
	/// </summary>
	private Option<string> Layout2ButtonName (GlobalMenuManager.Layout layout)
	{

		switch (layout) {
			case GlobalMenuManager.Layout.Home:return new Some<string>("HomeButton");
			case GlobalMenuManager.Layout.Quest:return new Some<string>("QuestButton");
			case GlobalMenuManager.Layout.Date:return new Some<string>("DateButton");
			case GlobalMenuManager.Layout.MonsterList:return new Some<string>("MonsterButton");
			case GlobalMenuManager.Layout.Shop:return new Some<string>("ShopButton");
			case GlobalMenuManager.Layout.Gacha:return new Some<string>("GachaButton");
			case GlobalMenuManager.Layout.Friend:return new Some<string>("FriendButton");
			case GlobalMenuManager.Layout.Notice:return new Some<string>("NoticeButton");
			case GlobalMenuManager.Layout.SerialCode:return new Some<string>("HomeButton");
			default:return new None<string>();
		}
	}

	/// <summary>
	/// Reports the focus of the first child button whose GameObject name matches. It returns false
	/// when the layout has no name or no button has that name.
	/// </summary>
	public bool IsActiveButton (GlobalMenuManager.Layout layout)
	{
		var name = Layout2ButtonName(layout);
		if(name.IsDefined()) {
			var buttonName = name.Get();
			foreach(var button in footerButtons) {
				if(button.name == buttonName) {
					return button.IsFocused;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Focuses the matching button and unfocuses all others. If no button has the name, every
	/// button ends up unfocused, and if the layout has no name, nothing changes.
	/// </summary>
	private void SetButtonColor (GlobalMenuManager.Layout layout)
	{
		var name = Layout2ButtonName(layout);
		if(name.IsDefined()) {
			var buttonName = name.Get();
			foreach(var button in footerButtons) {
				if(button.name == buttonName) {
					button.SetFocus (true);
				} else {
					button.SetFocus (false);
				}
			}
		}
	}

	public void SetFriendReceivedPetitionCount (long count)
	{
		// Zero and negative counts both hide the badge. For example, a count of 3 shows the badge
		// with text from DisplayableReceivePetitionCount(3).
		if(count > 0) {
			BadgeObject.SetActive(true);
			userFriendReceivedPetitionCountText.text = string.Format("{0}", GlobalSetting.DisplayableReceivePetitionCount(count));
		} else {
			userFriendReceivedPetitionCountText.text = string.Empty;
			BadgeObject.SetActive(false);
		}
	}
}
}

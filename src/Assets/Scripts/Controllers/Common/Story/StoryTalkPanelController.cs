/*
 * Drives the story talk window: it positions the window, shows the speaker name and line, and
 * fades the panel, name, text and next arrow with tween players. DisplayOn replaces ${name} with
 * the current user's nickname and hides the name panel when there is no name. On the first line
 * after a fade-out, it fades the window in before setting the text; later lines replace the text
 * directly. The display flag records whether the window is faded in: FadeIn sets it, and FadeOut
 * clears it and empties the text once its fade finishes.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.Story
{
	public class StoryTalkPanelController : SelririxMonoBehaviour
	{
		public BasicTweenPlayer panelAnimationPlayer;
		public BasicTweenPlayer namePanelAnimationPlayer;
		public BasicTweenPlayer nameAnimationPlayer;
		public BasicTweenPlayer textAnimationPlayer;
		public BasicTweenPlayer nextArrowAnimationPlayer;
		public Text tellerName;
		public Text talk;
		public GameObject windowObject;
		public GameObject namePanelObject;

		public GameObject positionTop;
		public GameObject positionCenter;
		public GameObject positionBottom;

		public enum PanelPosition
		{
			Top,
			Center,
			Bottom,
		}

		/// <summary>
		/// True after FadeIn and false after FadeOut; DisplayOn uses it to decide whether a line
		/// needs a fade-in first.
		/// </summary>
		private bool display = false;

		void Awake()
		{
			
		}

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{

		}

		public void TurnDisplay(bool on)
		{
			this.windowObject.SetActive(on);
			// Showing the window restarts the next arrow's looping flash.
			if (on)
			{
				nextArrowAnimationPlayer.loop = false;
				nextArrowAnimationPlayer.StopCurrent();
				nextArrowAnimationPlayer.loop = true;
				nextArrowAnimationPlayer.Play("Flash", null);	
			}
		}

		public void Move(PanelPosition panelPosition)
		{
			Vector3 position;
			switch (panelPosition)
			{
				case PanelPosition.Top:
					position = this.positionTop.transform.position;
					break;
				case PanelPosition.Center:
					position = this.positionCenter.transform.position;
					break;
				case PanelPosition.Bottom:
					position = this.positionBottom.transform.position;
					break;
				default:
					throw new NotSupportedException("panelPosition: " + panelPosition);
			}
			this.windowObject.transform.position = position;
		}

		private string ReplaceUserNickname(string text)
		{
			string nickname = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.nickname;
			// Every ${name} placeholder in the line becomes the current user's nickname.
			return text.Replace("${name}", nickname);
		}

		public void DisplayOn(string name, string text)
		{
			windowObject.SetActive(true);

			text = this.ReplaceUserNickname(text);
			// A null or empty name hides the name panel, and the name text is then left unchanged.
			if (name == null || name == string.Empty)
			{
				namePanelObject.SetActive(false);
			}
			else
			{
				namePanelObject.SetActive(true);
			}

			if (namePanelObject.activeSelf)
			{
				tellerName.text = name;
			}

			if (!display)
			{
				// The line appears only after the fade-in completes.
				this.FadeIn(() =>
				{
					talk.text = text;
				});
			}
			else
			{
				talk.text = text;
			}
		}

		public void FadeIn(Action callback)
		{
			windowObject.SetActive(true);

			display = true;
			panelAnimationPlayer.StopCurrent();
			panelAnimationPlayer.Play("FadeIn", null);
			if (namePanelObject.activeSelf)
			{
				namePanelAnimationPlayer.StopCurrent();
				namePanelAnimationPlayer.Play("FadeIn", null);
				nameAnimationPlayer.StopCurrent();
				nameAnimationPlayer.Play("FadeIn", null);
			}
			textAnimationPlayer.StopCurrent();
			// The next arrow starts its looping flash once the text has faded in, and then the
			// caller's callback runs.
			textAnimationPlayer.Play("FadeIn", () =>
			{
				nextArrowAnimationPlayer.StopCurrent();
				nextArrowAnimationPlayer.loop = true;
				nextArrowAnimationPlayer.Play("Flash", null);
				callback();
			});
		}

		public void FadeOut(Action callback)
		{
			windowObject.SetActive(true);

			display = false;
			// Looping is turned off before the arrow plays its fade-out.
			nextArrowAnimationPlayer.loop = false;
			nextArrowAnimationPlayer.StopCurrent();
			nextArrowAnimationPlayer.Play("FadeOut", null);
			panelAnimationPlayer.StopCurrent();
			panelAnimationPlayer.Play("FadeOut", null);
			if (namePanelObject.activeSelf)
			{
				namePanelAnimationPlayer.StopCurrent();
				namePanelAnimationPlayer.Play("FadeOut", null);
				nameAnimationPlayer.StopCurrent();
				nameAnimationPlayer.Play("FadeOut", null);
			}
			textAnimationPlayer.StopCurrent();
			textAnimationPlayer.Play("FadeOut", () =>
			{
				// The name and line are cleared only after the text fade-out completes, so the
				// window is empty for the next DisplayOn.
				if (namePanelObject.activeSelf)
				{
					tellerName.text = string.Empty;
				}
				talk.text = string.Empty;
				callback();
			});
		}
	}
}

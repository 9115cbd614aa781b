/*
 * Drives a Swiper of character cells. It shows the left and right arrows only when the swiper can
 * move that way, tints the current cell white and tints the other cells in deactiveColor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Views.Swipe;

namespace Selririx.Moefan.Controllers.Date {
	public class DateCharacterSelectUIController : Framework.SelririxMonoBehaviour {

		public Image leftAllow;
		public Image rightAllow;
		public Color deactiveColor;

		private Action onChange;
		public Action OnChange  { set { onChange = value; } }

		public DateCharacterSelectUIController() {
		}
		
		private void Awake() {
		}
		
		private void Start() {
		}
		
		private void Update() {
		}

		/// <summary>
		/// Must be called explicitly. It starts with every cell dimmed and the arrows set. Each
		/// swipe after that whitens the new cell, notifies OnChange, then dims the previous cell if
		/// there is one.
		/// </summary>
		public void Initialize() {
			var swiper = GetComponent<Swiper>();
			swiper.OnChange = (before, after) => {
				SetAllows(swiper);
				var a = after.GetComponent<DateCharacterCellController>();
				a.SetColor(Color.white);
				if (onChange != null) onChange();
				if (before != null) {
					var b = before.GetComponent<DateCharacterCellController>();
					b.SetColor(deactiveColor);
				}
			};
			var cells = GetComponentsInChildren<DateCharacterCellController>();
			SetAllows(swiper);
			foreach(var cell in cells) {
				cell.SetColor(deactiveColor);
			}
		}
		
		private void SetAllows(Swiper swiper) {
			if(swiper.HasPrev) {
				leftAllow.enabled = true;
			} else {
				leftAllow.enabled = false;
			}
			if(swiper.HasNext) {
				rightAllow.enabled = true;
			} else {
				rightAllow.enabled = false;
			}
		}

	}
}

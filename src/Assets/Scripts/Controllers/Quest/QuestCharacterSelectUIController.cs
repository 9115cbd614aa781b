/*
 * Builds a swipeable row of cells from a list of areas or quests, instantiating questCellPrefab
 * under this transform for each entry. Cell taps are relayed through onTapCellArea or
 * onTapCellQuest, while the Swiper's change callback highlights the selected cell in white, dims
 * the previous one, reports the new selection through the OnChangeArea or OnChangeQuest callback,
 * and refreshes the left and right arrow images.
 */
namespace Selririx.Moefan.Controllers.Quest
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using Selririx.Moefan.Views.Swipe;
	using Selririx.Moefan.Models.Entities;

	public class QuestCharacterSelectUIController : Selririx.Framework.SelririxMonoBehaviour
	{
		public Image leftAllow;
		public Image rightAllow;
		public Color deactiveColor;
		public GameObject questCellPrefab;

		Action<Area> onChangeArea;
		Action<Quest> onChangeQuest;
		Action<Area> onTapCellAreaHandler;
		Action<Quest> onTapCellQuestHandler;

		public event Action<Area> onTapCellArea {
			add {
				onTapCellAreaHandler += value;
			}
			remove {
				onTapCellAreaHandler -= value;
			}
		}

		public event Action<Quest> onTapCellQuest {
			add {
				onTapCellQuestHandler += value;
			}
			remove {
				onTapCellQuestHandler -= value;
			}
		}

		/// <summary>
		/// Set-only and single: assigning replaces any earlier callback, unlike the tap events,
		/// which accept several subscribers.
		/// </summary>
		public Action<Area> OnChangeArea {
			set {
				onChangeArea = value;
			}
		}

		void OnTapCellArea (Area area)
		{
			onTapCellAreaHandler (area);
		}

		public Action<Quest> OnChangeQuest {
			set {
				onChangeQuest = value;
			}
		}

		void OnTapCellQuest (Quest quest)
		{
			onTapCellQuestHandler (quest);
		}

		public void InitializeArea (List<Area> areas)
		{
			var characters = new List<QuestCharacterCellController> ();

			var cells = new SwiperCell[areas.Count];
			for (int i = 0; i < areas.Count; i++) {
				var cellGO = Instantiate (questCellPrefab, transform.position, transform.rotation) as GameObject;
				cellGO.transform.SetParent (transform, false);
				var ctrl = cellGO.GetComponent<QuestCharacterCellController> ();
				ctrl.Area = areas [i];
				// Each iteration declares its own ctrl, so this closure reports this cell's Area,
				// read at the moment of the tap.
				ctrl.onTap += () => {
					OnTapCellArea (ctrl.Area);
				};
				characters.Add (ctrl);
				cells [i] = cellGO.GetComponent<SwiperCell> ();
			}

			var swiper = GetComponent<Swiper> ();
			swiper.OnChange = (SwiperCell before, SwiperCell after) => {
				SetAllows (swiper);
				// after
				var aftCtrl = after.GetComponent<QuestCharacterCellController> ();
				aftCtrl.SetColor (Color.white);
				if (onChangeArea != null) {
					onChangeArea (aftCtrl.Area);
				}
				// before
				if (before != null) {
					var befCtrl = before.GetComponent<QuestCharacterCellController> ();
					befCtrl.SetColor (deactiveColor);
				}
			};

			// Every cell is dimmed after Initialize and the arrow refresh, so all cells end with
			// deactiveColor until the next OnChange call whitens one.
			swiper.Initialize ();
			SetAllows (swiper);

			foreach (var selectable in characters) {
				selectable.SetColor (deactiveColor);
			}
		}

		public void InitializeQuest (List<Quest> quests)
		{
			// Old cells are removed before rebuilding, keeping only a child named Curtain; Destroy
			// is deferred to the end of the frame, so they remain children during this call.
			foreach (Transform child in transform) {
				if (child.gameObject.name != "Curtain") {
					Destroy (child.gameObject);
				}
			}

			var user = Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.UserDataManager>.Instance.CurrentUser;
			var characters = new List<QuestCharacterCellController> ();

			var cells = new SwiperCell[quests.Count];
			for (int i = 0; i < quests.Count; i++) {
				var cellGO = Instantiate (questCellPrefab, transform.position, transform.rotation) as GameObject;
				cellGO.transform.SetParent (transform, false);
				var button = cellGO.GetComponent<Button> ();
				// Locks quests the user lacks points for: with a questPoint of 10, a quest needing
				// 12 gets a non-interactable button, while one needing 10 stays tappable.
				button.interactable = user.questPoint >= quests [i].questPoint;
				var ctrl = cellGO.GetComponent<QuestCharacterCellController> ();
				ctrl.Quest = quests [i];
				ctrl.onTap += () => {
					OnTapCellQuest (ctrl.Quest);
				};
				characters.Add (ctrl);
				cells [i] = cellGO.GetComponent<SwiperCell> ();
			}

			var swiper = GetComponent<Swiper> ();
			swiper.OnChange = (SwiperCell before, SwiperCell after) => {
				SetAllows (swiper);
				// after
				var aftCtrl = after.GetComponent<QuestCharacterCellController> ();
				aftCtrl.SetColor (Color.white);
				if (onChangeQuest != null) {
					onChangeQuest (aftCtrl.Quest);
				}
				// before
				if (before != null) {
					var befCtrl = before.GetComponent<QuestCharacterCellController> ();
					befCtrl.SetColor (deactiveColor);
				}
			};
			swiper.Reset ();
			SetAllows (swiper);

			foreach (var selectable in characters) {
				selectable.SetColor (deactiveColor);
			}
		}

		/// <summary>
		/// Shows the left arrow only when the swiper reports a previous cell, and the right arrow
		/// only when it reports a next one.
		/// </summary>
		void SetAllows (Swiper swiper)
		{
			if (swiper.HasPrev) {
				this.leftAllow.enabled = true;
			} else {
				this.leftAllow.enabled = false;
			}
			if (swiper.HasNext) {
				this.rightAllow.enabled = true;
			} else {
				this.rightAllow.enabled = false;
			}
		}
	}
}

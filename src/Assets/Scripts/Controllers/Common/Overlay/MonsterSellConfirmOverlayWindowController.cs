/*
 * Builds a sell confirmation overlay. For each selected cell it instantiates a new monster cell in
 * the grid and adds a text showing how many entries in userMonsters share that monster id. It
 * shows the gold value, and a warning area when any selected monster is not of normal rarity. The
 * OK and Cancel handlers just invoke the callbacks stored by Initialize, so Initialize must run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Common.Overlay
{
	public class MonsterSellConfirmOverlayWindowController : OverlayWindowContentController {
		
		/* field */
		
		public GameObject userMonsterCellPrefab;
		
		public GameObject ownedCountTextPrefab;
		
		public GameObject userMonsterGridObject;
		
		public Text goldValue;
		
		public GameObject rareWarrningAreaObject;
		
		private System.Action onOk;
		
		private System.Action onCancel;
		
		private BasicTweenPlayer tweenPlayer;
		
		/* method */
		
		public void Initialize (List<UserMonsterCellController> targetList, long gold, List<UserMonster> userMonsters, System.Action onOk, System.Action onCancel) {
			this.onOk = onOk;
			this.onCancel = onCancel;
			tweenPlayer = GetComponent<BasicTweenPlayer>();

			// Once one non-normal rarity is found, hasRare stays true and later targets are not
			// checked.
			bool hasRare = false;
			for (int i = 0; i < targetList.Count; i++) {
				UserMonsterCellController target = targetList[i];

				GameObject cellObject = Instantiate<GameObject>(userMonsterCellPrefab);
				UserMonsterCellController cell = cellObject.GetComponent<UserMonsterCellController>();
				// SetParent with worldPositionStays false keeps the prefab's local layout under
				// the grid.
				cellObject.transform.SetParent(userMonsterGridObject.transform, false);
				cell.AutoImageLoad = true;
				cell.SetMonster(target.WrappedUserMonster);

				GameObject ownedCountObject = Instantiate<GameObject>(ownedCountTextPrefab);
				Text ownedCountText = ownedCountObject.GetComponent<Text>();
				ownedCountObject.transform.SetParent(cellObject.transform, false);
				// The count text is parented to the new cell; three userMonsters entries with this
				// monster id show 3.
				ownedCountText.text = "所持数: {0}".Formats(count(userMonsters, target.WrappedUserMonster.Monster.id));

				if (!hasRare) {
					hasRare = !Monster.IsNormalRarity(target.WrappedUserMonster.Monster.rarity);
				}
			}

			goldValue.text = NumberUtil.ToStringWithComma(gold);
			rareWarrningAreaObject.SetActive(hasRare);
			tweenPlayer.Play("FadeIn", null);
		}

		
		/// <summary>
		/// Linear scan of userMonsters on each call, so Initialize does one full pass per selected
		/// target.
		/// </summary>
		private int count(List<UserMonster> userMonsters, long monsterId) {
			return userMonsters.Filter((UserMonster l) => l.monster.id == monsterId).Count;
		}
		
		public void OnOk() {
			onOk();
		}
		
		public void OnCancel() {
			onCancel();
		}
	}
}

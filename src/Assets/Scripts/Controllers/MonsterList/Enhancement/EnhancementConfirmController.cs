/*
 * Fills an enhancement confirmation window from an EnhancementCalculator: the base monster's icon,
 * name, level before and after, experience gained and gold cost, an experience gauge with a
 * projected fill, and icons for the sacrifice monsters. Initialize must run first; it stores the
 * OK and cancel actions, registers an Android back-key action and plays the fade-in tween. OK and
 * cancel both call Close before invoking their stored action, and the cancel button also removes
 * the first back-key action, the one Initialize pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
	public class EnhancementConfirmController : OverlayWindowContentController
	{
		public Image baseMonsterIconImage;
		public Text baseMonsterNameText;
		public Text beforeLevelText;
		public Text afterLevelText;
		public Text addExpText;
		public Slider expSlider;
		public RectTransform estimateExpGauge;
		public Text needGoldText;
		/// <summary>
		/// Fixed set of sacrifice icon slots; their count, not the number of sacrifices, bounds the
		/// loop in Initialize.
		/// </summary>
		public List<UserMonsterCellController> monsterListSacrificeIconControllers;
		public GameObject rareWarrningAreaObject;
		
		private Action onOk;
		private Action onCancel;
		private BasicTweenPlayer tweenPlayer;

		public void Initialize(EnhancementCalculator enhancementCalculator, Action onOk, Action onCancel)
		{
			this.onOk = onOk;
			this.onCancel = onCancel;
			tweenPlayer = GetComponent<BasicTweenPlayer>();

			UserMonsterCellController baseController = enhancementCalculator.Base;
			long totalExp = enhancementCalculator.GetTotalExp();
			long totalNeedGold = enhancementCalculator.GetTotalNeedGold();
			int afterLevel = enhancementCalculator.GetAfterExistentUserMonster().UserMonster.level;
			
			// ステータス
			baseMonsterIconImage.sprite = baseController.iconImage.overrideSprite;
			baseMonsterNameText.text = baseController.WrappedUserMonster.Monster.name;
            beforeLevelText.text = string.Format("{0}", baseController.WrappedUserMonster.UserMonster.level);
			afterLevelText.text = string.Format("{0}", afterLevel);
			addExpText.text = totalExp.ToStringWithComma();
			needGoldText.text = totalNeedGold.ToStringWithComma();
			
			// ゲージ
			SetGaugeValue(enhancementCalculator);
			
			// 素材
			bool hasRareMaterial = false;
			List<UserMonsterCellController> sacrificeMonsters = enhancementCalculator.GetSacrificeMonsters();
			// Slots beyond the sacrifice count are cleared with UnSet, while sacrifices beyond the
			// slot count are neither shown nor checked for rarity.
			for (int i = 0; i < monsterListSacrificeIconControllers.Count; i++)
			{
				if (sacrificeMonsters.Count > i) {
					WrappedUserMonster wrappedUserMonster = sacrificeMonsters[i].WrappedUserMonster;
					monsterListSacrificeIconControllers[i].InfoType = UserMonsterCellController.Info.None;
					monsterListSacrificeIconControllers[i].SetMonster(wrappedUserMonster);
					monsterListSacrificeIconControllers[i].LoadImage();
					// Once one material of non-normal rarity is found the flag stays true, so a
					// single rare material is enough to show the warning area.
					if (!hasRareMaterial) {
						hasRareMaterial = !Monster.IsNormalRarity(wrappedUserMonster.Monster.rarity);
					}
				} else {
					monsterListSacrificeIconControllers[i].UnSet();
				}
			}
			rareWarrningAreaObject.SetActive(hasRareMaterial);
			
			// キー
			AndroidBackKeyManager.Instance.PushBackKeyAction(
				() => DoOnCancel()
			);
			
			// 表示
			tweenPlayer.Play("FadeIn", null);
		}
		
		// 経験値ゲージの指定
		private void SetGaugeValue(EnhancementCalculator enhancementCalculator) {
			

			MonsterLevel currentLevel = enhancementCalculator.Base.WrappedUserMonster.GetCurrentLevel();
			Option<MonsterLevel> nextLevel = enhancementCalculator.Base.WrappedUserMonster.GetNextLevel();
			
			// デフォルト値の設定。もうちょっとキチンとした方法があればよいのだが
			expSlider.minValue = 0;
			expSlider.maxValue = 1;
			expSlider.value = 1;

			// With no next level the Each body never runs, so the slider keeps the full 0..1
			// default and estimateExpGauge is left as it is.
			nextLevel.Each(l => {
				long exp = enhancementCalculator.Base.WrappedUserMonster.UserMonster.exp;
				expSlider.minValue = currentLevel.exp;
				expSlider.maxValue = l.exp;
				
				expSlider.value = exp; // 先に一度いじっておかないとだめなことに注意 
				float originalValue = expSlider.value;
				// Example: the current level starts at 100 exp, the next at 200, the monster has
				// 150 and gains 80. The slider spans 100..200 and is briefly set to min(230, 200)
				// = 200, so the fill is full. Its anchorMax is copied to the estimate gauge, and
				// the value goes back to 150, half full.
				expSlider.value = Mathf.Min(exp + enhancementCalculator.GetTotalExp(), l.exp);
				RectTransform ar = expSlider.fillRect;
				estimateExpGauge.anchorMax = ar.anchorMax; // Ｘだけでいいかなぁ
				expSlider.value = originalValue; // 後始末
			});
		}

		public void OnOk()
		{
			Close();
			
			if (onOk != null) {
				onOk();
			}
		}
		
		public void OnCancel()
		{
			// Removes the action pushed in Initialize; the back-key action itself calls DoOnCancel
			// directly and skips this removal.
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
			DoOnCancel();
		}
		
		private void DoOnCancel()
		{
			Close();
			
			if (onCancel != null) {
				onCancel();
			}
		}
	}
}

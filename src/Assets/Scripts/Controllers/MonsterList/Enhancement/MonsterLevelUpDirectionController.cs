/*
 * Shows the level-up panel of the enhancement sequence: level, stat and plus-value texts for the
 * monster before and after, and an experience gauge. Initialize fills both columns with the before
 * values and makes the after plus values and their labels transparent. Render then runs the gauge,
 * updating the after column at each level reached and showing the plus values that rose once it
 * ends. FadeIn and FadeOut play tweens, and Skip passes through to the gauge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Common;
using static Selririx.Moefan.Utils.Extensions.GameObjectExtensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
	public class MonsterLevelUpDirectionController : SelririxMonoBehaviour
	{
		public MonsterExpGaugeController monsterExpGaugeController;
		public Text monsterNameValue;
		
		public Text beforeLevelValue;
		public Text afterLevelValue;
		public Text plusExpValue;
		
		public Text beforeLifePointValue;
        public Text afterLifePointValue;
		public Text beforeAttackPowerValue;
        public Text afterAttackPowerValue;
		public Text beforeCurePowerValue;
        public Text afterCurePowerValue;
		public Text beforeSpeedValue;
        public Text afterSpeedValue;
		
		public Text plusLifePointLabel;
		public Text beforePlusLifePointValue;
        public Text afterPlusLifePointValue;
		public Text plusAttackPowerLabel;
		public Text beforePlusAttackPowerValue;
        public Text afterPlusAttackPowerValue;
		public Text plusCurePowerLabel;
		public Text beforePlusCurePowerValue;
        public Text afterPlusCurePowerValue;
		public Text plusSpeedLabel;
		public Text beforePlusSpeedValue;
        public Text afterPlusSpeedValue;

		public Color upperTextColor;
        public Color upperPlusTextColor;

		public GameObject levelUpEffectPrefab;
        public Vector3 levelUpEffectPosition;

		public UserMonsterCellController userMonsterCellController;

		private BasicTweenPlayer tweenPlayer;
		/// <summary>
		/// White with zero alpha, so any text given this colour is invisible until Render changes
		/// it.
		/// </summary>
		private Color hiddenColor;
		private WrappedUserMonster beforeUserMonster;
		private WrappedUserMonster afterUserMonster;

		private void Awake()
		{
			tweenPlayer = GetComponent<BasicTweenPlayer>();
			hiddenColor = Color.white;
			hiddenColor.a = 0f;
		}

		public void Initialize(WrappedUserMonster before, WrappedUserMonster after)
		{
			monsterNameValue.text = before.UserMonster.monster.name;
			userMonsterCellController.AutoImageLoad = true;
			userMonsterCellController.MarkableProtect = false;
			userMonsterCellController.MarkableFavorite = false;
			userMonsterCellController.InfoType = UserMonsterCellController.Info.Rarity;
			userMonsterCellController.SetMonster(before);

			plusExpValue.text = "0";

			// A monster with no next level shows MAX instead of its level number.
			string beforeLevel = before.UserMonster.level.ToString();
			if(!before.GetNextLevel().IsDefined()){
				beforeLevel = "MAX";
			}
			beforeLevelValue.text = beforeLevel;

			beforeLifePointValue.text = before.LifePoint.ToString();
			beforeAttackPowerValue.text = before.AttackPower.ToString();
			beforeCurePowerValue.text = before.CurePower.ToString();
			beforeSpeedValue.text = before.Speed.ToString();

			beforePlusLifePointValue.text = before.UserMonster.lifePointPlus.ToString();
			beforePlusAttackPowerValue.text = before.UserMonster.attackPowerPlus.ToString();
			beforePlusCurePowerValue.text = before.UserMonster.curePowerPlus.ToString();
			beforePlusSpeedValue.text = before.UserMonster.speedPlus.ToString();

			// The after column starts equal to the before column so that it can change level by
			// level as the gauge fills.
			afterLevelValue.text = beforeLevel;

			afterLifePointValue.text = before.LifePoint.ToString();
			afterAttackPowerValue.text = before.AttackPower.ToString();
			afterCurePowerValue.text = before.CurePower.ToString();
			afterSpeedValue.text = before.Speed.ToString();

			afterPlusLifePointValue.text = before.UserMonster.lifePointPlus.ToString();
			afterPlusAttackPowerValue.text = before.UserMonster.attackPowerPlus.ToString();
			afterPlusCurePowerValue.text = before.UserMonster.curePowerPlus.ToString();
			afterPlusSpeedValue.text = before.UserMonster.speedPlus.ToString();
			
			afterPlusLifePointValue.color = hiddenColor;
			afterPlusAttackPowerValue.color = hiddenColor;
			afterPlusCurePowerValue.color = hiddenColor;
			afterPlusSpeedValue.color = hiddenColor;
			plusLifePointLabel.color = hiddenColor;
			plusAttackPowerLabel.color = hiddenColor;
			plusCurePowerLabel.color = hiddenColor;
			plusSpeedLabel.color = hiddenColor;

			monsterExpGaugeController.Initialize(before, after);

			beforeUserMonster = before;
			afterUserMonster = after;
		}

		public void FadeIn(Action callback){
			tweenPlayer.Play("In", callback);
		}

		public void FadeOut(Action callback = null)
		{
			tweenPlayer.Play("Out", callback);
		}

		public void Render(Action callback)
		{
			// Example: going from 1,200 to 1,700 exp gives a totalExp of 500.
			long totalExp = afterUserMonster.UserMonster.exp - beforeUserMonster.UserMonster.exp;

			Action<long> progressingCallback = delegate(long progressExp) {
				// Shows totalExp minus the value the gauge reports, so with 500 total and 200
				// reported the text reads 300.
				long currentExp = totalExp - progressExp;
				plusExpValue.text = currentExp.ToString();
			};

			// Called by the gauge with an intermediate monster each time a level is reached. It
			// updates the level text and stats and spawns a level-up effect.
			Action<WrappedUserMonster, bool> levelUpCallback = delegate(WrappedUserMonster um, bool isMax) {
				UpdateAfterParameters(beforeUserMonster, um, isMax);
				GameObject tempObject = Instantiate(levelUpEffectPrefab, levelUpEffectPosition, this.transform.rotation) as GameObject;
				gameObject.AppendChild(tempObject, false);
			};

			// Each after plus value is written, but its colour changes from transparent only if it
			// rose, so unchanged plus values and their labels stay invisible. The final stat
			// update uses the after monster. The level text keeps whatever the last level-up
			// callback set.
			Action endCallback = delegate() {
				if(beforeUserMonster.UserMonster.lifePointPlus < afterUserMonster.UserMonster.lifePointPlus){
					plusLifePointLabel.color = upperPlusTextColor;
					afterPlusLifePointValue.color = upperPlusTextColor;
				}
				afterPlusLifePointValue.text = afterUserMonster.UserMonster.lifePointPlus.ToString();
				
				if(beforeUserMonster.UserMonster.attackPowerPlus < afterUserMonster.UserMonster.attackPowerPlus){
					plusAttackPowerLabel.color = upperPlusTextColor;
					afterPlusAttackPowerValue.color = upperPlusTextColor;
				}
				afterPlusAttackPowerValue.text = afterUserMonster.UserMonster.attackPowerPlus.ToString();
				if(beforeUserMonster.UserMonster.curePowerPlus < afterUserMonster.UserMonster.curePowerPlus){
					plusCurePowerLabel.color = upperPlusTextColor;
					afterPlusCurePowerValue.color = upperPlusTextColor;
				}
				afterPlusCurePowerValue.text = afterUserMonster.UserMonster.curePowerPlus.ToString();
				if(beforeUserMonster.UserMonster.speedPlus < afterUserMonster.UserMonster.speedPlus){
					plusSpeedLabel.color = upperPlusTextColor;
					afterPlusSpeedValue.color = upperPlusTextColor;
				}
				afterPlusSpeedValue.text = afterUserMonster.UserMonster.speedPlus.ToString();
				
				UpdateAfterParameters(beforeUserMonster, afterUserMonster);
				callback();
			};

			monsterExpGaugeController.Initialize(beforeUserMonster, afterUserMonster);
			// Progress gets 0.5 and the three callbacks. endCallback finally calls Render's
			// callback, which is how the caller learns that the panel is done.
			monsterExpGaugeController.Progress(0.5f, progressingCallback, levelUpCallback, endCallback);
		}

		/// <summary>
		/// The enhancement sequence calls this when the next button is pressed while the level
		/// result is still rendering.
		/// </summary>
		public void Skip()
		{
			monsterExpGaugeController.Skip();
		}

		private void UpdateAfterParameters(WrappedUserMonster before, WrappedUserMonster after, bool isMaxLevel)
		{
			string afterLevel = after.UserMonster.level.ToString();
			if(!after.GetNextLevel().IsDefined()){
				afterLevel = "MAX";
			}
			afterLevelValue.text = afterLevel;
			UpdateAfterParameters(before, after);
		}
		/// <summary>
		/// A stat that rose turns its after text to upperTextColor. A stat that did not rise keeps
		/// the colour it already had.
		/// </summary>
		private void UpdateAfterParameters(WrappedUserMonster before, WrappedUserMonster after)
		{
			if(before.LifePoint < after.LifePoint){
				afterLifePointValue.color = upperTextColor;
			}
			afterLifePointValue.text = after.LifePoint.ToString();
			if(before.AttackPower < after.AttackPower){
				afterAttackPowerValue.color = upperTextColor;
			}
			afterAttackPowerValue.text = after.AttackPower.ToString();
			if(before.CurePower < after.CurePower){
				afterCurePowerValue.color = upperTextColor;
			}
			afterCurePowerValue.text = after.CurePower.ToString();
			if(before.Speed < after.Speed){
				afterSpeedValue.color = upperTextColor;
			}
			afterSpeedValue.text = after.Speed.ToString();
		}
	}
}

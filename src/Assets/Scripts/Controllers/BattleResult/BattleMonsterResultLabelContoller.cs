/*
 * Shows one monster's result: its battle image, its level, and its experience within the current
 * level, animated from the before state to the after state by the gauge controller. Initialize
 * draws the before state and hands both states to the gauge. Progress starts the gauge with three
 * callbacks. The first refreshes the texts on each step, the second also shows the level-up effect
 * and the new level, and the third writes the exact final values and sets IsFinish. The parent
 * controller polls IsFinish each frame. Skip only forwards to the gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using System.Linq;

namespace Selririx.Moefan.Controllers.BattleResult
{
	public class BattleMonsterResultLabelContoller : SelririxMonoBehaviour
	{
		public Image mainVisualImage;

		public Text levelText;

		public Text maxLevelText;

		public MonsterExpGaugeController monsterExpGaugeController;

		public Text currentExpText;

		public Text nextExpText;

		public GameObject levelUpImage;

		public bool IsFinish { get; private set; }

		WrappedUserMonster afterMonster;

		public void Initialize(WrappedUserMonster beforeMonster, WrappedUserMonster afterMonster)
		{
			SetMainVisualImage(beforeMonster.Monster);

			IsFinish = false;
			this.monsterExpGaugeController.Initialize(beforeMonster, afterMonster);
			this.afterMonster = afterMonster;

			var beforeLevel = beforeMonster.GetCurrentLevel();
			this.RenderCurrentLevel(beforeLevel.level, beforeMonster.IsLevelMax());
			// With no next level, as at max level, both experience texts show 0.
			if (beforeMonster.GetNextLevel().IsDefined())
			{
				var currentExp = beforeMonster.UserMonster.exp;
				var nextLevel = beforeMonster.GetNextLevel();
				this.SetExpTexts(this.monsterExpGaugeController.CurrentRate, beforeLevel, nextLevel);
			}
			else
			{
				this.nextExpText.text = "0";
				this.currentExpText.text = "0";
			}
		}

		/// <summary>
		/// Experience still needed for the next level: the span between the two level thresholds
		/// times (1 - rate), truncated and floored at 0. With thresholds 100 and 250 and rate 0.4,
		/// the span is 150 and the result is 150 - 60 = 90.
		/// </summary>
		long GetRemainExp(float rate, MonsterLevel currentLevel, Option<MonsterLevel> nextLevel)
		{
			if (!nextLevel.IsDefined()) return 0;
			
			var nextPhaseMonsterLevel = nextLevel.Get();
			var nextPhaseRemainExp = nextPhaseMonsterLevel.exp - currentLevel.exp;
			return System.Math.Max( (long)(nextPhaseRemainExp - nextPhaseRemainExp * rate) , 0);
		}
				
		/// <summary>
		/// ゲージを進める
		/// </summary>
		public void Progress()
		{
			this.monsterExpGaugeController.Progress(1, restExp =>
			{
				// Texts are read from the gauge's current monster and rate, so they follow the
				// gauge as it crosses levels.
				SetExpTexts(monsterExpGaugeController.CurrentRate, monsterExpGaugeController.CurrentMonster.GetCurrentLevel(), monsterExpGaugeController.CurrentMonster.GetNextLevel());
			}, (lvUpMonster, isMaxLevel) => {
				this.SetExpTexts(monsterExpGaugeController.CurrentRate, monsterExpGaugeController.CurrentMonster.GetCurrentLevel(), monsterExpGaugeController.CurrentMonster.GetNextLevel());
				this.LevelUpEffect();
				// The max-level flag comes from there being no next level.
				this.RenderCurrentLevel(monsterExpGaugeController.CurrentMonster.GetCurrentLevel().level, !monsterExpGaugeController.CurrentMonster.GetNextLevel().IsDefined());
			}, () => {
				SetLastExpTexts();
				IsFinish = true;
			});
		}

		/// <summary>
		/// The current text shows the span times the rate, truncated; the next text shows the whole
		/// span. With thresholds 100 and 250 and rate 0.4, this gives "60" and "150".
		/// </summary>
		private void SetExpTexts(float rate, MonsterLevel currentLevel, Option<MonsterLevel> nextLevel)
		{
			if (nextLevel.IsDefined())
			{
				var nextPhaseMonsterLevel = nextLevel.Get();
				var nextPhaseExp = nextPhaseMonsterLevel.exp - currentLevel.exp;
				var currentPhaseExp = System.Math.Max((long)(nextPhaseExp * rate), 0);

				this.currentExpText.text = "{0}".Formats(currentPhaseExp);
				this.nextExpText.text = "{0}".Formats(nextPhaseExp);
			}
			else
			{
				this.currentExpText.text = "{0}".Formats(0);
				this.nextExpText.text = "{0}".Formats(0);
			}
		}

		/// <summary>
		/// The final values use the after monster's stored exp rather than the gauge rate, so the
		/// last numbers do not depend on float rounding. With exp 190 and thresholds 100 and 250,
		/// this gives "90" and "150".
		/// </summary>
		private void SetLastExpTexts()
		{
			if (afterMonster.GetNextLevel().IsDefined())
			{
				var nextLevel = afterMonster.GetNextLevel().Get();
				var nextPhaseExp = nextLevel.exp - afterMonster.GetCurrentLevel().exp;
				this.currentExpText.text = "{0}".Formats(afterMonster.UserMonster.exp - afterMonster.GetCurrentLevel().exp);
				this.nextExpText.text = "{0}".Formats(nextPhaseExp);
			}
			else
			{
				this.currentExpText.text = "{0}".Formats(0);
				this.nextExpText.text = "{0}".Formats(0);
			}
		}


		/// <summary>
		/// ゲージを飛ばしてスキップ
		/// </summary>
		public void Skip()
		{
			this.monsterExpGaugeController.Skip();
		}

		private void RenderCurrentLevel(int level, bool isMax)
		{
			// At max level the numeric text is hidden and the max label is shown instead.
			if (isMax)
			{
				this.maxLevelText.gameObject.SetActive(true);
				this.levelText.gameObject.SetActive(false);
			} else {
				this.levelText.text = "{0}".Formats(level);
				this.maxLevelText.gameObject.SetActive(false);
				this.levelText.gameObject.SetActive(true);
			}
		}


		private void LevelUpEffect()
		{
			// Each level-up adds a fresh copy of the effect as a child, so several level-ups leave
			// several copies.
			var levelUp = Instantiate(this.levelUpImage) as GameObject;
			gameObject.AppendChild(levelUp, false);
		}


		/// <summary>
		/// メインビジュアルのイメージを設定
		/// </summary>
		/// <param name="monster">Monster.</param>
		private void SetMainVisualImage(Monster monster)
		{
			var mainVisualImageName = monster.GetBattleImageId();
			var sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleIconImage(mainVisualImageName);
			var rect = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadMonsterPosition(mainVisualImageName).BattleResult();
			this.mainVisualImage.overrideSprite = sprite;
			// The image is resized to the battle-result rect for this image id.
			this.mainVisualImage.rectTransform.sizeDelta = rect.Size();
			var position = this.mainVisualImage.transform.position;
			var diff = rect.MiddleCenter();

			// The rect's middle-center offset is multiplied by lossyScale to turn it into world
			// units, and it is added to the current position, so each call shifts the image again.
			position.x += (diff.x * this.mainVisualImage.rectTransform.lossyScale.x);
			position.y += (diff.y * this.mainVisualImage.rectTransform.lossyScale.y);

			this.mainVisualImage.transform.position = position;
		
		}

	}

}

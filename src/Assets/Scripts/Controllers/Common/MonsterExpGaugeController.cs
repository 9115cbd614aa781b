/*
 * Animates an experience gauge from a monster's state before gaining experience to its state
 * after. Initialize takes both monsters and derives the gained amount, the start and end fill
 * rates and the start and end levels, then hands these to the base gauge. Progress runs the base
 * animation, turns each rate into remaining, added and current experience, and rebuilds
 * CurrentMonster at every level-up. A monster already at max level gets a timed countdown with the
 * bar held full instead.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Common
{
    public class MonsterExpGaugeController : ExpGaugeController
    {
		/// <summary>
		/// 現在のモンスター
		/// </summary>
		/// <value>モンスター</value>
		public WrappedUserMonster CurrentMonster { get; private set; }

		/// <summary>
		/// 開始の経験値
		/// </summary>
		/// <value>開始経験値</value>
		public long StartExp { get; private set; }
		
		/// <summary>
		/// 獲得した経験値
		/// </summary>
		/// <value>獲得経験値</value>
		public long GotExp { get; private set; }

		/// <summary>
		/// 残り経験値
		/// </summary>
		/// <value>残り経験値</value>
		public long RestExp { get; private set; }

		/// <summary>
		/// 増えた経験値
		/// </summary>
		/// <value>増えた経験値</value>
		public long AddedExp { get; private set; }

		/// <summary>
		/// 現在の経験値
		/// </summary>
		/// <value>現在の経験値</value>
		public long CurrentExp { get; private set; }

		private WrappedUserMonster beforeMonster;
		private WrappedUserMonster afterMonster;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="beforeMonster">Before monster.</param>
		/// <param name="afterMonster">After monster.</param>
		public void Initialize(WrappedUserMonster beforeMonster, WrappedUserMonster afterMonster)
		{
            this.beforeMonster = beforeMonster;
            this.afterMonster = afterMonster;

            // CurrentMonster starts as a wrapper over the before monster's data, and level-ups
            // advance it.
            CurrentMonster = new WrappedUserMonster(this.beforeMonster.UserMonster, this.beforeMonster.MonsterParameter);

            StartExp = this.beforeMonster.UserMonster.exp;
            // Example: before exp 120 and after exp 300 give GotExp 180, all of which is still
            // remaining at the start.
            GotExp = this.afterMonster.UserMonster.exp - CurrentMonster.UserMonster.exp;
            RestExp = GotExp;
            AddedExp = 0;
            CurrentExp = StartExp;

            float startRate = CalcRate(this.beforeMonster);
            float endRate = CalcRate(this.afterMonster);
            int startLevel = this.beforeMonster.GetCurrentLevel().level;
            int endLevel = this.afterMonster.GetCurrentLevel().level;
            int maxLevel = this.beforeMonster.MonsterParameter.GetMaxLevel();

            // The final flag is true when the after level equals the max level from the before
            // monster's parameters.
            Initialize(startRate, endRate, startLevel, endLevel, endLevel == maxLevel);
		}
		
		/// <summary>
		/// Fraction of the way from the current level's threshold to the next one's. Example:
		/// thresholds 100 and 200 with exp 150 give 0.5. With no next level, it returns 0.
		/// </summary>
		private float CalcRate(WrappedUserMonster monster)
		{
			Option<MonsterLevel> optNextLevelExp = monster.GetNextLevel();

			if (optNextLevelExp.IsDefined()) {
				MonsterLevel currentLevel = monster.GetCurrentLevel();
				MonsterLevel nextLevel = optNextLevelExp.Get();
				return (monster.UserMonster.exp - currentLevel.exp) / (float)(nextLevel.exp - currentLevel.exp);
			}
			return 0;
		}

		/// <summary>
		/// 演出付きで経験値を増加させる
		/// </summary>
		/// <param name="levelUpSeconds">１レベルアップするのにかかる秒数</param>
		/// <param name="onProgress">経験値増加更新処理</param>
		/// <param name="onLevelUp">レベルアップ時処理</param>
		/// <param name="onFinish">経験値増加後完了</param>
		public void Progress(float levelUpSeconds, Action<long> onProgress, Action<WrappedUserMonster, bool> onLevelUp, Action onFinish)
		{
			// A before monster with no next level skips the base animation, and only the remaining
			// count runs down.
			if (!beforeMonster.GetNextLevel().IsDefined()) {
				StartCoroutine(ProgressMaxLevel(levelUpSeconds, onProgress, onFinish));
			} else {
			    Progress(levelUpSeconds, curRate =>
			    {
			        // curRate is the fraction still remaining. Example: GotExp 180 and curRate
			        // 0.25 give RestExp 45, AddedExp 135 and CurrentExp equal to StartExp plus
			        // 135.
			        RestExp = (long) (GotExp*curRate);
			        AddedExp = (GotExp - RestExp);
			        CurrentExp = StartExp + AddedExp;
			        onProgress(RestExp);
			    }, currentlevel =>
			    {
			        MonsterParameter monsterParameter = beforeMonster.MonsterParameter;
			        // Each runs only when the level is defined for this monster. It sets exp to
			        // that level's threshold, then rewraps so that level lookups on CurrentMonster
			        // see the new values.
			        monsterParameter.GetLevelByLevel(currentlevel).Each(level =>
			        {
			            CurrentMonster.UserMonster.exp = level.exp;
			            CurrentMonster.UserMonster.level = level.level;
			            CurrentMonster = new WrappedUserMonster(CurrentMonster.UserMonster, CurrentMonster.MonsterParameter);
			                    
			            bool isMaxLevel = !(CurrentMonster.GetNextLevel().IsDefined());
			            onLevelUp(CurrentMonster, isMaxLevel);
			        });
			    }, () =>
			    {
					onFinish();
			    }
			   );
			}
		}

		/// <summary>
		/// Keeps the bar full while the remaining count falls linearly, so the full amount takes
		/// levelUpSeconds. Example: 2 seconds at 60 fps adds about 1/120 per frame and ends after
		/// roughly 120 frames. If GotExp is 0, it finishes on the first frame.
		/// </summary>
		private IEnumerator ProgressMaxLevel(float levelUpSeconds, Action<long> onProgress, Action onFinish)
		{
			slider.value = 1;

			float totalAddedRate = 0;
			while (true)
			{
				float addRate = Time.deltaTime / levelUpSeconds;
				totalAddedRate += addRate;
				long totalAddedExp = (long) (GotExp * totalAddedRate);

				RestExp = GotExp - totalAddedExp;
                if (RestExp < 0)
                {
                    // Clamped because the accumulated rate can pass 1 on the last frame.
                    RestExp = 0;
                }
				onProgress(RestExp);
										            
				if (RestExp == 0) break;
				yield return new WaitForEndOfFrame();
			}

			onFinish();
		}
    }
}

/*
 * Drives a love-exp gauge animation between a before snapshot and an after snapshot of a monster.
 * Initialize computes the gained exp, the before and after fill rates and the levels, then passes
 * them to the base ExpGaugeController's Initialize. Progress either runs the base animation,
 * reporting a scaled exp value and level-ups, or, when the before snapshot already had no next
 * love level, runs its own countdown coroutine on a full bar. Initialize must be called before
 * Progress.
 */
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Common {
    public class MonsterLoveExpGaugeController : ExpGaugeController {
        /// <summary>
        /// Level treated as maxed, both for the base Initialize flag and for the second argument of
        /// onLevelUp.
        /// </summary>
        private const int MaxLoveLevel = 5;

        private WrappedUserMonster beforeMonster;

        private WrappedUserMonster currentMonster;

        private WrappedUserMonster afterMonster;

        /// <summary>
        /// Gained love exp; 120 before and 300 after gives 180.
        /// </summary>
        public long GotExp;

        /* property */

        public long RestExp { get; private set; }

        /* method */

        public void Initialize(WrappedUserMonster beforeMonster, WrappedUserMonster afterMonster) {
            this.beforeMonster = beforeMonster;
            this.afterMonster = afterMonster;
            // currentMonster is built from beforeMonster's UserMonster and MonsterParameter, so
            // GotExp below is the after loveExp minus the before loveExp.
            currentMonster = new WrappedUserMonster(this.beforeMonster.UserMonster, this.beforeMonster.MonsterParameter);
            GotExp = this.afterMonster.UserMonster.loveExp - currentMonster.UserMonster.loveExp;
            // RestExp starts equal to the full gained amount.
            RestExp = GotExp;
            float beforeRate = CalcRate(this.beforeMonster);
            float afterRate = CalcRate(this.afterMonster);
            int beforeLevel = this.beforeMonster.UserMonster.currentLoveLevel.level;
            int afterLevel = this.afterMonster.UserMonster.currentLoveLevel.level;
            // The max flag is true only when the after level equals MaxLoveLevel.
            Initialize(beforeRate, afterRate, beforeLevel, afterLevel, afterLevel == MaxLoveLevel);
        }

        /// <summary>
        /// Returns the fraction of the way from the current love threshold to the next one;
        /// thresholds 100 and 250 with loveExp 175 give 75 / 150 = 0.5. At the top level there is
        /// no next threshold, and the rate is 0.
        /// </summary>
        private float CalcRate(WrappedUserMonster monster) {
            Option<MonsterLoveLevel> nextLoveLevelOption = monster.UserMonster.NextLoveLevel;
            if (nextLoveLevelOption.IsDefined()) {
                MonsterLoveLevel currentLoveLevel = monster.UserMonster.currentLoveLevel;
                MonsterLoveLevel nextLoveLevel = nextLoveLevelOption.Get();
                return (float)(monster.UserMonster.loveExp - currentLoveLevel.exp) / (float)(nextLoveLevel.exp - currentLoveLevel.exp);
            }
            return 0f;
        }

        public void Progress(float levelUpSeconds, System.Action<long> onProgress, System.Action<int, bool> onLevelUp, System.Action onFinish) {
            // Branches on the before snapshot: if it already had no next love level, the bar
            // cannot move, so only the exp countdown is animated.
            if (!beforeMonster.UserMonster.NextLoveLevel.IsDefined()) {
                StartCoroutine(ProgressMaxLevel(levelUpSeconds, onProgress, onFinish));
            } else {
                Progress(levelUpSeconds, new System.Action<float>((float rate) => {
                    // The rate from the base gauge is scaled by GotExp and truncated to a whole
                    // number; rate 0.25 of 180 gives 45.
                    RestExp = (long)(GotExp * rate);
                    onProgress(RestExp);
                }), new System.Action<int>((int level) => {
                    onLevelUp(level, level == MaxLoveLevel);
                }), new System.Action(() => {
                    onFinish();
                }));
            }
        }

        /// <summary>
        /// Counts RestExp down from GotExp to 0 over about levelUpSeconds, taking each frame's
        /// share of that time. With levelUpSeconds 2 and GotExp 180, a 0.5 s frame removes 45.
        /// RestExp is clamped at 0, which ends the loop and calls onFinish; with GotExp 0 it
        /// reports 0 once and finishes straight away.
        /// </summary>
        private System.Collections.IEnumerator ProgressMaxLevel(float levelUpSeconds, System.Action<long> onProgress, System.Action onFinish) {
            // slider is the base class's field; it is kept full because the top level has no range
            // to fill.
            slider.value = 1f;
            float totalAddedRate = 0f;
            while (true) {
                float addRate = Time.deltaTime / levelUpSeconds;
                totalAddedRate += addRate;
                long totalAddedExp = (long)(GotExp * totalAddedRate);
                RestExp = GotExp - totalAddedExp;
                if (RestExp < 0L) {
                    RestExp = 0L;
                }
                onProgress(RestExp);
                if (RestExp == 0L) {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            onFinish();
        }
    }
}

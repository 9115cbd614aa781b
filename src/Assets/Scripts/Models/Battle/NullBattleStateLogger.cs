/*
 * Provides two battle state loggers. NullBattleStateLogger ignores every log call and never
 * produces a report. DefaultBattleStateLogger adds up skills used and life recovered, keeps the
 * longest chain and the latest remaining life, and turns these into a BattleStateReport.
 * ApplyBattleSession can restore its totals from a saved battle session before logging continues.
 */
using System;
using Selririx.Moefan.Utils;
using UnityEngine;

namespace Selririx.Moefan.Models.Battle
{
    public class NullBattleStateLogger : BattleStateLogger
    {
        public NullBattleStateLogger()
        {
        }

        public void LogSkillUsed(long skillUsed)
        {
        }

        public void LogSkillChained(int skillChained)
        {
        }

        public void LogLifePointRemained(long lifePointRemained)
        {
        }

        public void LogLifePointRecovered(long lifePointRecovered)
        {
        }

        public Option<BattleStateReport> ToBattleStateReportOption()
        {
            // Always None, matching the no-op logging methods above.
            return new None<BattleStateReport>();
        }
    }

    /// <summary>
    /// デフォルトのバトルステート記録実装
    /// </summary>
    public class DefaultBattleStateLogger : BattleStateLogger
    {
        /// <summary>
        /// Divisor for the remaining-life percentage; the constructor sets it and
        /// ApplyBattleSession replaces it.
        /// </summary>
        private long maxLifePoint;
        private long lifePointRemained;
        private long lifePointRecovered;
        private long skillUsed;
        private int maxSkillChained;

        public DefaultBattleStateLogger(long maxLifePoint)
        {
            this.maxLifePoint = maxLifePoint;
        }

        public long MaxLifePoint
        {
            get { return maxLifePoint; }
        }

        public long LifePointRemained
        {
            get { return lifePointRemained; }
        }

        public long LifePointRecovered
        {
            get { return lifePointRecovered; }
        }

        public long SkillUsed
        {
            get { return skillUsed; }
        }

        public int MaxSkillChained
        {
            get { return maxSkillChained; }
        }

        private int percentLifePoint
        {
            get
            {
                // Floors remaining over maximum times 100, so 333 of 1000 gives 33.3, which is
                // floored to 33.
                float rate = (float)this.lifePointRemained / (float)this.maxLifePoint * 100.0f;
                return Mathf.FloorToInt(rate);
            }
        }

        public void ApplyBattleSession(BattleSession battleSession)
        {
            // Overwrites every counter, including the constructor's maxLifePoint, with the saved
            // log values.
            this.maxLifePoint = battleSession.battleStateLog.maxLifePoint;
            this.lifePointRemained = battleSession.battleStateLog.lifePointRemained;
            this.lifePointRecovered = battleSession.battleStateLog.lifePointRecovered;
            this.skillUsed = battleSession.battleStateLog.skillUsed;
            this.maxSkillChained = battleSession.battleStateLog.maxSkillChained;
        }

        public void LogSkillUsed(long skillUsed)
        {
            // Adds to the running total, so callers pass the number of new uses rather than a
            // total.
            this.skillUsed += skillUsed;
        }

        public void LogSkillChained(int skillChained)
        {
            // Keeps the highest chain seen; a shorter later chain leaves it unchanged.
            this.maxSkillChained = Math.Max(this.maxSkillChained, skillChained);
        }

        public void LogLifePointRemained(long lifePointRemained)
        {
            // Replaces rather than adds, so only the latest value is reported.
            this.lifePointRemained = lifePointRemained;
        }

        public void LogLifePointRecovered(long lifePointRecovered)
        {
            this.lifePointRecovered += lifePointRecovered;

            // The same check also resets the total to 0 when a negative amount pulls it below
            // zero.
            if (this.lifePointRecovered < 0)
            { // オーバーフローしていたら 0 に戻す
                this.lifePointRecovered = 0;
            }
        }

        public Option<BattleStateReport> ToBattleStateReportOption()
        {
            // The report constructor validates its values, so a remaining percentage outside 0 to
            // 100, such as remaining life above the maximum, throws here.
            BattleStateReport report = new BattleStateReport(
                this.skillUsed,
                maxSkillChained: this.maxSkillChained,
                percentLifePointRemained: this.percentLifePoint,
                lifePointRecovered: this.lifePointRecovered);
            return new Some<BattleStateReport>(report);
        }
    }
}

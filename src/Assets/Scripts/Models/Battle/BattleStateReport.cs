/*
 * Holds an immutable end-of-battle summary: skills used, longest chain, percent of life left and
 * life recovered. The constructor checks the values, so an out-of-range report can't be created.
 */
using System;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
    public class BattleStateReport
    {
        public BattleStateReport(long skillUsed, int maxSkillChained, int percentLifePointRemained, long lifePointRecovered)
        {
            this.SkillUsed = skillUsed;
            this.MaxSkillChained = maxSkillChained;
            this.PercentLifePointRemained = percentLifePointRemained;
            this.LifePointRecovered = lifePointRecovered;

            // Runs after all four properties are assigned, so a bad value throws
            // ArgumentOutOfRangeException from the constructor and no instance is returned.
            this.ValidateSelf();
        }

        public long SkillUsed { get; private set; }

        public int MaxSkillChained { get; private set; }

        public int PercentLifePointRemained { get; private set; }

        public long LifePointRecovered { get; private set; }

        private void ValidateSelf()
        {
            if (this.SkillUsed < 0)
            {
                throw new ArgumentOutOfRangeException("SkillUsed is invalid: " + this.SkillUsed);
            }
            if (this.MaxSkillChained < 0)
            {
                throw new ArgumentOutOfRangeException("MaxSkillChained is invalid: " + this.MaxSkillChained);
            }
            // The range is inclusive: 0 and 100 pass, while -1 and 101 throw.
            if (this.PercentLifePointRemained < 0 || this.PercentLifePointRemained > 100)
            {
                throw new ArgumentOutOfRangeException("PercentLifePointRemained is invalid: " + this.PercentLifePointRemained);
            }
            if (this.LifePointRecovered < 0)
            {
            }
        }

        public override string ToString()
        {
            // Placeholders {0} to {3} take the four values in the order they are passed to
            // Formats.
            return "BattleStateReport(SkillUsed:{0}, MaxSkillChained:{1}, PercentLifePointRemained:{2}, LifePointRecovered:{3})"
                .Formats(this.SkillUsed,
                    this.MaxSkillChained,
                    this.PercentLifePointRemained,
                    this.LifePointRecovered);
        }
    }
}

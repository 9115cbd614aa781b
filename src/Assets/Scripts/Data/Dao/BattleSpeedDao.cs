/*
 * Defines three battle speed values and a DAO that builds those values from the global settings.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Dao
{
    public class BattleSpeed
    {
        public float activeSpeed;
        public float chainTime;
        public float penartyTime;
    }

    public class BattleSpeedDao : DaoBase<BattleSpeed>
    {
        public BattleSpeedDao()
            : base("BattleSpeed.dat")
        {
        }

        /// <summary>
        /// This never reads the stored file. Each call rebuilds the values from GlobalSetting,
        /// overwrites the saved copy and returns the new object.
        /// </summary>
        public BattleSpeed Get()
        {
            var data = new BattleSpeed();
            data.activeSpeed = GlobalSetting.ActiveGaugeMaxLength;
            data.penartyTime = GlobalSetting.ActiveGaugePenartyTimeSec;
            data.chainTime = GlobalSetting.ChainSkillTimeLimitSec;

            Save(data);
            return data;
        }
    }
}

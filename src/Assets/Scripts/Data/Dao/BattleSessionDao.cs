/*
 * Persists the battle session under BattleSession.dat; QuestTransactionDao deletes it when a
 * transaction is deleted with the battle session included.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;

namespace Selririx.Moefan.Data.Dao
{
    public class BattleSessionDao : DaoBase<BattleSession>
    {
        public BattleSessionDao()
            : base("BattleSession.dat")
        {
        }
    }
}

/*
 * Counts the treasures gained in a battle by rarity. Each count is the number of drops added
 * through AddDrop whose monster has that rarity, plus a base count copied from a BattleSession by
 * PlayBackByBattleSession.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleTreasureContainer
    {
        /// <summary>
        /// Drops collected in this run; the list only grows.
        /// </summary>
        private List<QuestMonsterDrop> drops;
        private int otherNormalTreasureCount;
        private int otherRareTreasureCount;
        private int otherSuperRareTreasureCount;

        public BattleTreasureContainer ()
        {
            this.drops = new List<QuestMonsterDrop> ();
        }

        public void AddDrop (QuestMonsterDrop drop)
        {
            this.drops.Add (drop);
        }

        /// <summary>
        /// Replaces any earlier base counts rather than adding to them, so calling it twice keeps
        /// only the second session's values.
        /// </summary>
        public void PlayBackByBattleSession (BattleSession battleSession)
        {
            this.otherNormalTreasureCount = battleSession.normalTreasureCount;
            this.otherRareTreasureCount = battleSession.rareTreasureCount;
            this.otherSuperRareTreasureCount = battleSession.superRareTreasureCount;
        }

        public int GetNormalTreasureCount ()
        {
            // The count comes from filtering the drops on the monster's rarity, so with 2 normal
            // drops and a session normal count of 3 it returns 5. Each call filters the whole list
            // again.
            return this.drops
                .Filter (l => Monster.IsNormalRarity (l.monster.monster.rarity))
                .Count + this.otherNormalTreasureCount;
        }

        public int GetRareTreasureCount ()
        {
            return this.drops
                .Filter (l => Monster.IsRareRarity (l.monster.monster.rarity))
                .Count + this.otherRareTreasureCount;
        }

        public int GetSuperRareTreasureCount ()
        {
            return this.drops
                .Filter (l => Monster.IsSuperRareRarity (l.monster.monster.rarity))
                .Count + this.otherSuperRareTreasureCount;
        }
    }
}

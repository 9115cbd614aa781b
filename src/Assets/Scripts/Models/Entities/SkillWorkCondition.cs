/*
 * Decides whether a skill's condition holds for a player team and, for element checks, one
 * monster. The conditionType string is parsed to ConditionType and picks the check. conditionValue
 * is then parsed per case as an Element name, a count, or a number handed to Rate.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Battle;

namespace Selririx.Moefan.Models.Entities
{
    public class SkillWorkCondition
    {
        public string conditionType;
        public string conditionValue;

        public enum ConditionType
        {
            Element,
            ElementCount,
            LifePointUpper,
            LifePointLower,
        }

        public ConditionType GetConditionType()
        {
            var result = Enum<ConditionType>.ParseOption(conditionType, true);
            if (result.IsDefined()) return result.Get();
            throw new System.ComponentModel.InvalidEnumArgumentException("value[{0}] not matched.".Formats(new object[] { conditionType }));
        }

        /// <summary>
        /// An unknown conditionType throws in GetConditionType before the switch runs, so the
        /// default branch is not reached for any current member.
        /// </summary>
        public bool IsWork(PlayerMonsterTeam playerMonsterTeam, PlayerBattleMonster monster)
        {
            switch (GetConditionType())
            {
                case ConditionType.Element:
                    if (conditionValue == null) return true;
                    if (monster == null) return false;
                    return monster.Param.Element == Enum<Element>.Parse(conditionValue, true);
                // Counts distinct elements across the team: three monsters where two share an
                // element give 2, so conditionValue "2" passes and "3" fails.
                case ConditionType.ElementCount:
                    {
                        var count = int.Parse(conditionValue);
                        var elements = new HashSet<Element>();
                        playerMonsterTeam.GetMonsters().ForEach(m => elements.Add(m.Param.Element));
                        return elements.Count >= count;
                    }
                // Both life point checks are inclusive: when LifePoint equals the border exactly,
                // LifePointLower and LifePointUpper both return true.
                case ConditionType.LifePointLower:
                    {
                        var border = new Rate(int.Parse(conditionValue)).convert(playerMonsterTeam.MaxLifePoint);
                        return playerMonsterTeam.LifePoint <= border;
                    }
                case ConditionType.LifePointUpper:
                    {
                        var border = new Rate(int.Parse(conditionValue)).convert(playerMonsterTeam.MaxLifePoint);
                        return playerMonsterTeam.LifePoint >= border;
                    }
                default:
                    return false;
            }
        }
    }

}

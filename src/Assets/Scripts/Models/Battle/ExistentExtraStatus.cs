/*
 * Wraps one status effect applied to a battle object, together with the number of turns left.
 * Progress counts one turn down and raises events when the count changes and when the effect ends.
 * A count equal to AnyTime never changes.
 */
using System;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle
{
    public class ExistentExtraStatus
    {
        /// <summary>
        /// Sentinel count for an effect with no expiry; IsEnable is always true at this value.
        /// </summary>
        public static int AnyTime = int.MaxValue;

        /// <summary>
        /// Both events start with empty handlers, so raising them without subscribers does not
        /// throw.
        /// </summary>
        public event Action<int> onChangeEffectCount = delegate(int effectSecond) { };
        public event Action onDisable = delegate() { };

        public int Id { get; set; }

        public int EffectCount { get; set; }

        public ExtraStatus ExtraStatus { get; set; }

        public AbilityParameter AbilityParameter { get; set; }

        public bool IsAnyTime
        {
            get { return EffectCount == AnyTime; }
        }

        public void Progress()
        {
            if (IsAnyTime)
            {
                return;
            }

            // For example, a count of 1 becomes 0: onChangeEffectCount receives 0 and then
            // onDisable is raised.
            EffectCount -= 1;
            onChangeEffectCount(EffectCount);
            if (!IsEnable())
            {
                onDisable();
            }
        }

        public bool IsEnable()
        {
            return IsAnyTime ? true : EffectCount > 0;
        }

        public static ExistentExtraStatus Create(AbilityParameter ap, ExtraStatus ex, int effectCount)
        {
            ExistentExtraStatus result = new ExistentExtraStatus();
            // Whole seconds since startup, truncated, so statuses created within the same second
            // get equal Ids.
            result.Id = (int) UnityEngine.Time.realtimeSinceStartup;
            result.ExtraStatus = ex;
            result.EffectCount = effectCount;
            result.AbilityParameter = ap;
            return result;
        }
    }
}

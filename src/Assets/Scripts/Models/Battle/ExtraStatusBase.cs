/*
 * Provides the base for status effects and their display settings. A status changes monster
 * parameters through Apply and describes itself through Setting. ExtraStatusSetting has a private
 * constructor, so each setting comes from a named factory that fixes its buff, debuff and
 * visibility flags.
 */
namespace Selririx.Moefan.Models.Battle
{
    public abstract class ExtraStatusBase : ExtraStatus
    {
        protected bool isDuplicatable;

        public abstract MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection);

        public abstract ExtraStatusSetting Setting();

        protected ExtraStatusBase()
        {
        }

        /// <summary>
        /// By default, two statuses count as duplicates when they share the exact runtime type,
        /// whatever their values are. Subclasses can override this to narrow the match.
        /// </summary>
        public virtual bool IsDuplicate(ExtraStatus extraStatus)
        {
            return this.GetType() == extraStatus.GetType();
        }
    }

    public class ExtraStatusSetting
    {
        private ExtraStatusSetting(long imageId, string name, bool isBuff, bool isDebuff, bool isShow)
        {
            ImageId = imageId;
            Name = name;
            IsBuff = isBuff;
            IsDebuff = isDebuff;
            IsShow = isShow;
        }

        public long ImageId { get; private set; }

        public string Name { get; private set; }

        public bool IsBuff { get; private set; }

        public bool IsDebuff { get; private set; }

        public bool IsShow { get; private set; }

        public static ExtraStatusSetting CreateEmpty(string name)
        {
            // A placeholder setting with image id 0, marked as a buff but not shown.
            return new ExtraStatusSetting(0L, name, true, false, false);
        }

        public static ExtraStatusSetting CreateBarrier(long imageId, string name)
        {
            // Barriers count as buffs but are not shown.
            return new ExtraStatusSetting(imageId, name, true, false, false);
        }

        public static ExtraStatusSetting CreateAttackBuff(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, true, false, true);
        }

        public static ExtraStatusSetting CreateDefenseBuff(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, true, false, true);
        }

        public static ExtraStatusSetting CreateActiveSpeedBuff(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, true, false, true);
        }

        public static ExtraStatusSetting CreateAttackDebuff(long imageId, string name)
        {
            // Each debuff factory, including sleep, silence and stun, sets IsDebuff, clears IsBuff
            // and makes the setting shown.
            return new ExtraStatusSetting(imageId, name, false, true, true);
        }

        public static ExtraStatusSetting CreateDefenseDebuff(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, false, true, true);
        }

        public static ExtraStatusSetting CreateActiveSpeedDebuff(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, false, true, true);
        }

        public static ExtraStatusSetting CreateSleep(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, false, true, true);
        }

        public static ExtraStatusSetting CreateSilence(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, false, true, true);
        }

        public static ExtraStatusSetting CreateStun(long imageId, string name)
        {
            return new ExtraStatusSetting(imageId, name, false, true, true);
        }

        public static ExtraStatusSetting CreateResist(long imageId, string name)
        {
            // Resist is a shown buff, like the attack, defense and speed buffs.
            return new ExtraStatusSetting(imageId, name, true, false, true);
        }

        public static ExtraStatusSetting CreateBind(long imageId, string name)
        {
            // Bind is a debuff, but unlike the other debuffs it is not shown.
            return new ExtraStatusSetting(imageId, name, false, true, false);
        }
    }
}

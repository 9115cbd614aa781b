/*
 * Apply maps one parameter correction to another, and IsDuplicate tests this status against
 * another status.
 */
namespace Selririx.Moefan.Models.Battle
{
    /// <summary>
    /// 状態異常・強化の効果
    /// </summary>
    public interface ExtraStatus
    {
        MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection);

        ExtraStatusSetting Setting();

        bool IsDuplicate(ExtraStatus extraStatus);
    }
}

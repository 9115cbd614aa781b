/*
 * Implicit values run from Good 0 to NA 3, so inserting a member renumbers the ones after it.
 */
namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// スキル対象との属性相性
    /// </summary>
    public enum SkillTargetType
    {
        Good,
        Bad,
        Even,
        NA,
    }
}

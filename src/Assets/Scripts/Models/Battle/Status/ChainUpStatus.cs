/*
 * An extra status holding an ability parameter and returning the incoming correction unchanged
 * from Apply, so it corrects no stats. Its Setting is built by CreateAttackBuff with a fixed code
 * and the label for chain effect time.
 */
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle.Status
{
  // チェイン効果時間UP
  public class ChainUpStatus : ExtraStatusBase
  {
    AbilityParameter parameter;
    public ChainUpStatus(AbilityParameter parameter, bool isDuplicatable = false)
    {
      this.parameter = parameter;
      this.isDuplicatable = isDuplicatable;
    }

    public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
    {
      return monsterParameterCorrection;
    }

    public override ExtraStatusSetting Setting()
    {
      return ExtraStatusSetting.CreateAttackBuff(201, "チェイン効果時間UP");
    }
  }
}

/*
 * An extra status that adds its rate to the attack correction. The rate is added on a fresh
 * correction, which is combined with the incoming one by +. Setting returns an attack buff with a
 * fixed code and label.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status
{
  public class AttackUpStatus : ExtraStatusBase
  {
    private Rate rate;

    public AttackUpStatus(int rate, bool isDuplicatable = false)
    {
      this.rate = new Rate(rate);
      this.isDuplicatable = isDuplicatable;
    }

    public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
    {
      MonsterParameterCorrection parameter = new MonsterParameterCorrection();
      parameter.attackPower += rate;
      return parameter + monsterParameterCorrection;
    }

    public override ExtraStatusSetting Setting()
    {
      return ExtraStatusSetting.CreateAttackBuff(1, "攻撃力UP");
    }
  }
}

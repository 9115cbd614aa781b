/*
 * An extra status that adds its rate to the cure-power correction. It works on a fresh correction
 * and combines it with the incoming one by +, leaving the incoming one unchanged. Setting returns
 * a debuff setting with a fixed code and label.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status
{
  // 回復力DOWN
  public class CurePowerDownStatus : ExtraStatusBase
  {
    private Rate rate;

    public CurePowerDownStatus(int rate, bool isDuplicatable = false)
    {
      this.rate = new Rate(rate);
      this.isDuplicatable = isDuplicatable;
    }

    public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
    {
      MonsterParameterCorrection parameter = new MonsterParameterCorrection();
      parameter.curePower += rate;
      return parameter + monsterParameterCorrection;
    }

    public override ExtraStatusSetting Setting()
    {
      return ExtraStatusSetting.CreateAttackDebuff(104, "回復力DOWN");
    }
  }
}

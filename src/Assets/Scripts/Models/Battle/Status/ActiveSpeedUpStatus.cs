/*
 * An extra status whose Apply adds its rate to the speed correction on a fresh correction. That
 * correction is then combined with the incoming one by +, leaving the incoming one unchanged.
 * Setting returns a speed buff with a fixed code and label.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status
{
  // 行動速度UP
  public class ActiveSpeedUpStatus : ExtraStatusBase
  {
    private Rate rate;

    public ActiveSpeedUpStatus(int rate, bool isDuplicatable = false)
    {
      this.rate = new Rate(rate);
      this.isDuplicatable = isDuplicatable;
    }

    public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
    {
      MonsterParameterCorrection parameter = new MonsterParameterCorrection();
      parameter.speed += rate;
      return parameter + monsterParameterCorrection;
    }

    public override ExtraStatusSetting Setting()
    {
      return ExtraStatusSetting.CreateActiveSpeedBuff(3, "行動速度UP");
    }
  }
}

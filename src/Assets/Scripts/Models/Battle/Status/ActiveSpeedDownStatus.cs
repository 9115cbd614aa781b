/*
 * An extra status that adds its rate to the speed correction. It builds a fresh correction holding
 * only that rate and combines it with the incoming one through MonsterParameterCorrection's +
 * operator. Its Setting passes a fixed code and a display label.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status
{
  public class ActiveSpeedDownStatus : ExtraStatusBase
  {
    private Rate rate;

    public ActiveSpeedDownStatus(int rate, bool isDuplicatable = false)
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
      return ExtraStatusSetting.CreateActiveSpeedDebuff(103, "行動速度DOWN");
    }
  }
}

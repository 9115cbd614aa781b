/*
 * An extra status whose Apply returns the incoming correction unchanged, so it changes no
 * parameter. Its Setting returns a barrier setting with a fixed code and label.
 */
namespace Selririx.Moefan.Models.Battle.Status
{
  // バリア
  public class BarrierStatus : ExtraStatusBase
  {
    public BarrierStatus(bool isDuplicatable = false)
    {
      this.isDuplicatable = isDuplicatable;
    }

    public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
    {
      return monsterParameterCorrection;
    }

    public override ExtraStatusSetting Setting()
    {
      return ExtraStatusSetting.CreateBarrier(201, "バリア");
    }
  }
}

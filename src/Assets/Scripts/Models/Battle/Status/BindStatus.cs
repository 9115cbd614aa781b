/*
 * An extra status whose Apply returns the incoming correction unchanged. It carries no parameter
 * correction, and only its Setting, a bind setting with a fixed code and label, sets it apart.
 */
namespace Selririx.Moefan.Models.Battle.Status
{
  // バインド
  public class BindStatus : ExtraStatusBase
  {
    public BindStatus(bool isDuplicatable = false)
    {
      this.isDuplicatable = isDuplicatable;
    }

    public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
    {
      return monsterParameterCorrection;
    }

    public override ExtraStatusSetting Setting()
    {
      return ExtraStatusSetting.CreateBind(205, "バインド");
    }
  }
}

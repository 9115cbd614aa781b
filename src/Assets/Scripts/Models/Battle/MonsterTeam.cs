namespace Selririx.Moefan.Models.Battle
{
  /// <summary>
  /// モンスターのチーム
  /// </summary>
  public interface MonsterTeam
  {
  }
}

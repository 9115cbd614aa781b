namespace Selririx.Moefan.Models.Battle {
    /// <summary>
    /// バトルステートの記録
    /// </summary>
    public interface BattleStateLogger {
    }
}

/*
 * Executing an ability turns an action and its parameter into an ActionDetail.
 */
namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// アビリティの実行コマンド
	/// </summary>
	public interface AbilityCommand
	{
		ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter);
	}
}

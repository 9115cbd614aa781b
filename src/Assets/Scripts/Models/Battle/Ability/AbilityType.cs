/*
 * ATK and HP are aliases equal to Attack and Heal, not separate values.
 */
namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// アビリティの分類
	/// </summary>
	public enum AbilityType
	{
		Attack,
		Buff,
		Debuff,
		Heal,
		DispelBuff,
		DispelDebuff,
		ATK_MAGIC,
		DEF,
		DEF_MAGIC,
		MP,
		ATK = Attack,
		HP = Heal,
	}
}

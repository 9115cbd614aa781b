// Working replacement of the maker's framework type ActionObjectType: the kinds of object that wait on an action gauge.
namespace Selririx
{
	public enum ActionObjectType
	{
		Player,
		Enemy,
		PlayerSkill,
		ChargeSkillTimeLimit,
	}
}

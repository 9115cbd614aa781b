/*
 * Values line up with BGMResourceKey: key n has loop file 10000 + n and, where an intro exists,
 * intro file n.
 */
namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// 再生するBGMの種類（値はシナリオ等で指定されるBGM ID）
	/// </summary>
	public enum BGMKey
	{
		Title = 1,
		Home = 2,
		BattleMob1 = 3,
		BattleMob2 = 4,
		BattleBoss1 = 5,
		BattleBoss2 = 6,
		Date = 7,
		Osawari = 8,
		BattleStory = 9,
	}
}

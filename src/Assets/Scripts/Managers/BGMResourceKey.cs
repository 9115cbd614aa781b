/*
 * Example: BattleMob1 has intro 3 and loop 10003. Home, Date, Osawari and BattleStory have only a
 * loop, so they have no value below 10000.
 */
namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// BGMの音源ファイル
	/// イントロは曲番号、ループ（イントロなしの曲も）は 10000 + 曲番号
	/// </summary>
	public enum BGMResourceKey
	{
		Title_Intro = 1,
		Title_Loop = 10001,
		Home = 10002,
		BattleMob1_Intro = 3,
		BattleMob1_Loop = 10003,
		BattleMob2_Intro = 4,
		BattleMob2_Loop = 10004,
		BattleBoss1_Intro = 5,
		BattleBoss1_Loop = 10005,
		BattleBoss2_Intro = 6,
		BattleBoss2_Loop = 10006,
		Date = 10007,
		Osawari = 10008,
		BattleStory = 10009,
	}
}

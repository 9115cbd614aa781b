/*
 * Values are explicit, so reordering members leaves every number unchanged. No member has 20 or
 * 22, so the gacha sounds go 18, 19, 21, 23. Changing a value changes which numbered sound the key
 * refers to.
 */
namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// 効果音（値は se_monXXX の番号。1, 2, 3, 5 はアプリ内リソース）
	/// </summary>
	public enum SEKey
	{
		CommonPositiveTap = 1,
		CommonNegativeTap = 2,
		CommonMessagePopUp = 3,
		CommonMessageWindowTap = 4,
		TitleStartTap = 5,
		CommonErrorPopUp = 6,
		QuestButtonTap = 7,
		HomeMenuButtonAppear = 8,
		HomeMenuButtonDisappear = 9,
		BattlePlayerTap = 10,
		BattleEnemyTap = 11,
		BattlePlayerNormalAttack = 12,
		BattleWarning = 13,
		BattleTreasureDrop = 14,
		BattleResultCountUpExp = 15,
		BattleResultCountUpGold = 16,
		BattleResultTreasureOpen = 17,
		GachaSE1 = 18,
		GachaSE2 = 19,
		GachaSE4 = 21,
		GachaSE6 = 23,
		EnhancementFinish = 24,
		EvolveProgress = 25,
		EvolveProgressFinish = 26,
		EvolveFinish = 27,
		BoaSE1 = 28,
	}
}

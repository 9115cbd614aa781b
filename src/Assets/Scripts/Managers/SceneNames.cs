/*
 * Lists the app's scenes for loading by name. Renaming a member stops that scene from loading
 * unless the scene file is renamed to match.
 */
namespace Selririx.Moefan
{
	/// <summary>
	/// シーン名。値の名前がシーンファイル名（Application.LoadLevel に渡す）
	/// </summary>
	public enum SceneNames
	{
		Boot,
		Title,
		ResourceDownload,
		Load,
		GameStart,
		TutorialStory1,
		TutorialDate1,
		Home,
		QuestTop,
		QuestPreparation,
		Battle,
		BattleResult,
		BattleStory,
		DateTop,
		DateTalk,
		DateResult,
		Gacha,
		GachaDirector,
		GachaResult,
		MonsterList,
		EnhancementMonster,
		EvolutionMonster,
		EvolutionDirector,
		Friend,
		SerialCode,
		MonsterTest,
	}
}

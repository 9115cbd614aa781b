/*
 * Values run from 1 to 23 with no gaps and are explicit, so reordering keeps them. Variants come
 * in numbered pairs, and skills have three numbered voices plus SkillOther.
 */
namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// モンスターのボイス（値はボイス番号）
	/// </summary>
	public enum VoiceType
	{
		WaveStart = 1,
		Attack1 = 2,
		Attack2 = 3,
		DamageSmall = 4,
		DamageMedium = 5,
		DamageLarge = 6,
		GameOver = 7,
		GameClear = 8,
		Skill1 = 9,
		Skill2 = 10,
		Skill3 = 11,
		SkillOther = 12,
		GeneralNormal1 = 13,
		GeneralNormal2 = 14,
		GeneralSmile1 = 15,
		GeneralSmile2 = 16,
		GeneralSad1 = 17,
		GeneralSad2 = 18,
		GeneralEcstasy1 = 19,
		GeneralEcstasy2 = 20,
		GeneralShy1 = 21,
		GeneralShy2 = 22,
		PremiumMessage = 23,
	}
}

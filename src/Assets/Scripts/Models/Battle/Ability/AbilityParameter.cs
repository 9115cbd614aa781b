using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// Per-use settings for one ability. AbilityParameters builds these from a skill or a normal
	/// attack and can copy them.
	/// </summary>
	public class AbilityParameter
	{
			
		public SkillParameter.Ability Ability { get; set; }

		public Element Element { get; set; }

		/// <summary>
		/// 効果値
		/// </summary>
		public int Power { get; set; }

		/// <summary>
		/// 効果時間
		/// </summary>
		public int Duration { get; set; }

		/// <summary>
		/// エフェクトパターン名
		/// </summary>
		public string EffectPattern { get; set; }

		/// <summary>
		/// 効果対象
		/// </summary>
		public SkillParameter.Target Target { get; set; }

		/// <summary>
		/// 対象オブジェクト
		/// </summary>
		public BattleObject TargetObject { get; set; }

		/// <summary>
		/// 防御無視
		/// </summary>
		public bool IsDefenseThrough { get; set; }

		/// <summary>
		/// ボーナス.威力を底上げする
		/// </summary>
		public Rate Bonus { get; set; }


		public AbilityParameter()
		{

		}
	}
}

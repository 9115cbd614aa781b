/*
 * Bonus earned from play, with a kind string, a value string and an optional monster exposed as an
 * Option.
 */
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class GotBonus : BaseEntity
	{
		public enum Kind
		{
			Skill2Open, Skill3Open, Skill4Open, Stone, SkillHeart
		}
		public string kind;
		public string value;
		public GotUserMonster userMonster;

		public Option<GotUserMonster> UserMonster
		{
			get
			{
				if (this.userMonster == null)
				{
					return new None<GotUserMonster>();
				}
				return new Some<GotUserMonster>(this.userMonster);
			}
		}

		public bool IsSKillOpen()
		{
			// Only Skill2Open, Skill3Open and Skill4Open count; Stone and SkillHeart return false,
			// and an unknown kind throws from GetKind first.
			switch (this.GetKind())
			{
				case Kind.Skill2Open:
				case Kind.Skill3Open:
				case Kind.Skill4Open:
					return true;
				default:
					return false;
			}
		}

		public Kind GetKind()
		{
			return GetKind(this.kind);
		}

		public static Kind GetKind(string name)
		{
			// Exact, case-sensitive match; null or unknown names throw with the name.
			switch (name)
			{
				case "Skill2Open":
					return Kind.Skill2Open;
				case "Skill3Open":
					return Kind.Skill3Open;
				case "Skill4Open":
					return Kind.Skill4Open;
				case "Stone":
					return Kind.Stone;
				case "SkillHeart":
					return Kind.SkillHeart;
				default:
					throw new InvalidEnumArgumentException(name);
			}
		}
	}
}

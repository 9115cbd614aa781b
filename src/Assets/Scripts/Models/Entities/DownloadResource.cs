/*
 * Downloadable resource entry: a kind string, file name and hash, where GetKind maps the kind text
 * onto the six-value Kind enum.
 */
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class DownloadResource
	{
		public enum Kind
		{
			Monster, NPC, AreaBackground, SkillIcon, QuestScenario, SystemSound
		}
		public string kind;
		public string file;
		public string hash;

		public Kind GetKind()
		{
			return GetKind(this.kind);
		}

		public static Kind GetKind(string name)
		{
			// Exact, case-sensitive names only; a null or unknown kind throws
			// InvalidEnumArgumentException.
			switch (name)
			{
				case "Monster":
					return Kind.Monster;
				case "NPC":
					return Kind.NPC;
				case "AreaBackground":
					return Kind.AreaBackground;
				case "SkillIcon":
					return Kind.SkillIcon;
				case "QuestScenario":
					return Kind.QuestScenario;
				case "SystemSound":
					return Kind.SystemSound;
				default:
					throw new InvalidEnumArgumentException(name);
			}
		}
	}
}

/*
 * Item kinds and a parser from their names; the enum includes its own None value.
 */
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class Item
	{
		public enum Kind
		{
			Gold, Stone, GachaTicket, GachaPoint, QuestPoint, Monster, AreaKey, None
		}

		public static Kind GetKind(string name)
		{
			// Maps each of the eight names exactly, so "None" becomes Kind.None, while a null or
			// unknown string throws InvalidEnumArgumentException.
			switch (name)
			{
				case "Gold":
					return Kind.Gold;
				case "Stone":
					return Kind.Stone;
				case "GachaTicket":
					return Kind.GachaTicket;
				case "GachaPoint":
					return Kind.GachaPoint;
				case "QuestPoint":
					return Kind.QuestPoint;
				case "Monster":
					return Kind.Monster;
				case "AreaKey":
					return Kind.AreaKey;
				case "None":
					return Kind.None;
				default:
					throw new InvalidEnumArgumentException(name);
			}
		}
	}
}

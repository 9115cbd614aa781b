/*
 * Payment pattern for a gacha: method name, regular and first-draw cost, and the amount the user
 * owns.
 */
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class GachaTradePatternType
	{
		public enum Method
		{
			GachaPoint, GachaTicket, Stone
		}
		public string method;
		public string name;
		public long cost;
		public long firstCost;
		public long ownedAmount;

		public Method GetMethod()
		{
			return GetMethod(this.method);
		}

		public static Method GetMethod(string method)
		{
			// Exact names only; anything else throws with the string.
			switch (method)
			{
				case "GachaPoint":
					return Method.GachaPoint;
				case "GachaTicket":
					return Method.GachaTicket;
				case "Stone":
					return Method.Stone;
				default:
					throw new InvalidEnumArgumentException(method);
			}
		}

		public bool IsCostFixed()
		{
			// True when first-draw and regular costs match, so isFirst makes no difference to the
			// price.
			return this.firstCost == this.cost;
		}
	}
}

/*
 * Gacha entry whose cost depends on isFirst: firstCost applies when it is set and cost otherwise,
 * and drawing is allowed when that cost fits the owned amount.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class Gacha
	{
		public long id;
		public string name;
		public string description;
		public bool isFirst;
		public GachaTradePatternType tradePatternType;

		public long GetTradePatternTypeRealCost()
		{
			return this.isFirst ? this.tradePatternType.firstCost : this.tradePatternType.cost;
		}

		public bool UserHasSufficientFunds()
		{
			// Inclusive check: with isFirst set, firstCost 50 and ownedAmount 50, the draw passes.
			return this.GetTradePatternTypeRealCost() <= this.tradePatternType.ownedAmount;
		}

		public bool UserCanDraw()
		{
			return this.UserHasSufficientFunds();
		}
	}
}

/*
 * Holds paid and free stone balances plus money used this month.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserWallet
	{			
		public long stone;
		public long freeStone;
		public long usedMoneyInThisMonth;
		
		public long GetTotal()
		{
			return stone + freeStone;
		}
	}
}

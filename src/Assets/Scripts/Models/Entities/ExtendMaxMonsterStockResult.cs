/*
 * Stock extension result: stones spent plus the user before and after.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class ExtendMaxMonsterStockResult
	{
		public long reduceStone;
		public User beforeUser;
		public User afterUser;
	}
}

/*
 * Monster enhancement outcome: gained exp, fever flag, user and before-and-after monster.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class EnhancementResult
	{
		public long gotExp;
		public bool isFever;
		public User user;
		public UserMonster before;
		public UserMonster after;
	}
}

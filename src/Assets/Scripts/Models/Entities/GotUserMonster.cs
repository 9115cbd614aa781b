/*
 * Obtained monster with first-time and present-box flags.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class GotUserMonster : BaseEntity
	{
		public bool isFirst;
		public bool isInPresentBox;
		public UserMonster monster;
	}
}

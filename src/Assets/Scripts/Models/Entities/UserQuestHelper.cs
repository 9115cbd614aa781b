/*
 * Pairs a quest helper user with whether that user is a friend.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserQuestHelper
	{
		public bool isFriend;
		public SimpleUser user;
	}
}

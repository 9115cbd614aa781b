/*
 * Result of registering an invitation, carrying a UserPresent.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class InvitationRegisterResult : BaseEntity
	{
		public UserPresent userPresent;
	}
}

/*
 * Bundles the new friend entry with the received petition that was approved.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserFriendPetitionApploveResult : BaseEntity
    {
        public UserFriend friend;
        public UserFriendReceivedPetition approvedPetition;
    }
}

/*
 * Holds received friend requests in UserFriendReceivedPetition.dat and keeps the global menu's
 * request counter in step with the stored list.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Dao
{
    public class UserFriendReceivedPetitionDao : DaoListBase<UserFriendReceivedPetition>
    {
        public UserFriendReceivedPetitionDao()
            : base("UserFriendReceivedPetition.dat")
        {
        }

        /// <summary>
        /// Updates the counter after saving, so it shows the size of the remaining list, even when
        /// no entry had that id.
        /// </summary>
        public void DeleteById(long id)
        {
            List<UserFriendReceivedPetition> list = SelectAll().FilterNot(v => v.id == id);
            Save(list);

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetFriendReceivedPetitionCount(list.Count);
        }
    }
}

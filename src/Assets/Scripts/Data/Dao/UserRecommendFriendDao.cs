/*
 * Keeps recommended users as SimpleUser entries in UserRecommendFriend.dat.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class UserRecommendFriendDao : DaoListBase<SimpleUser>
    {
        public UserRecommendFriendDao()
            : base("UserRecommendFriend.dat")
        {
        }

        /// <summary>
        /// Removes each recommended user whose id matches and saves the rest, even when none
        /// matched.
        /// </summary>
        public void DeleteByUserId(long userId)
        {
            List<SimpleUser> list = SelectAll().FilterNot(v => v.id == userId);
            Save(list);
        }
    }
}

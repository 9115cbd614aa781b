/*
 * Keeps the friend list in UserFriend.dat, with lookup by the friend's user id and removal by the
 * entry's own id.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Dao
{
    public class UserFriendDao : DaoListBase<UserFriend>
    {
        public UserFriendDao()
            : base("UserFriend.dat")
        {
        }

        /// <summary>
        /// Compares the nested user.id, not the entry id that DeleteById uses.
        /// </summary>
        public Option<UserFriend> FindByUserId(long userId)
        {
            List<UserFriend> userFriends = SelectAll();
            Option<UserFriend> userFriendOption = userFriends.FindOption(userFriend => userFriend.user.id == userId);
            return userFriendOption;
        }

        /// <summary>
        /// Removes every entry with that id and saves even when none matched.
        /// </summary>
        public void DeleteById(long id)
        {
            List<UserFriend> list = SelectAll().FilterNot(v => v.id == id);
            Save(list);
        }
    }
}

/*
 * Holds sent friend requests in UserFriendSentPetition.dat.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Dao
{
    public class UserFriendSentPetitionDao : DaoListBase<UserFriendSentPetition>
    {
        public UserFriendSentPetitionDao()
            : base("UserFriendSentPetition.dat")
        {
        }

        /// <summary>
        /// Drops all entries with the given id and rewrites the file, saving unchanged data when
        /// nothing matches.
        /// </summary>
        public void DeleteById(long id)
        {
            List<UserFriendSentPetition> list = SelectAll().FilterNot(v => v.id == id);
            Save(list);
        }
    }
}

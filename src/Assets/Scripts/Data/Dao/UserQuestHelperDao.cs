/*
 * Holds quest helper entries in UserQuestHelper.dat and removes them either by helper user or by
 * that user's leader monster.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class UserQuestHelperDao : DaoListBase<UserQuestHelper>
    {
        public UserQuestHelperDao()
            : base("UserQuestHelper.dat")
        {
        }

        /// <summary>
        /// Removes every entry for that user, then saves.
        /// </summary>
        public void DeleteByUserId(long userId)
        {
            List<UserQuestHelper> list = SelectAll().FilterNot(v => v.user.id == userId);
            Save(list);
        }

        /// <summary>
        /// Matches the instance id of each helper's leader monster, so every helper led by that
        /// instance is removed.
        /// </summary>
        public void DeleteByUserMonsterId(long userMonsterId)
        {
            List<UserQuestHelper> list = SelectAll().FilterNot(v => v.user.leaderUserMonster.id == userMonsterId);
            Save(list);
        }
    }
}

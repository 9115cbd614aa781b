/*
 * Lists unlocked-area entries from UserUnlockArea.dat.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Dao
{
    public class UserUnlockAreaDao : DaoListBase<UserUnlockArea>
    {
        public UserUnlockAreaDao()
            : base("UserUnlockArea.dat")
        {
        }

        /// <summary>
        /// Returns every entry for the area as a new list, empty when there are none.
        /// </summary>
        public List<UserUnlockArea> SelectByAreaId(long areaId)
        {
            return Select(u => u.areaId == areaId);
        }
    }
}

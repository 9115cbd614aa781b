/*
 * Lists the user's area keys from UserAreaKey.dat.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Dao
{
    public class UserAreaKeyDao : DaoListBase<UserAreaKey>
    {
        public UserAreaKeyDao()
            : base("UserAreaKey.dat")
        {
        }

        /// <summary>
        /// Matches on the id of the nested areaKey and returns the first such entry, or None.
        /// </summary>
        public Option<UserAreaKey> SelectByKeyId(long keyId)
        {
            return Find(u => u.areaKey.id == keyId);
        }
    }
}

/*
 * Keeps per-instance local data in UserMonsterLocalInfo.dat, keyed by userMonsterId. Set inserts
 * or replaces a record.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class UserMonsterLocalInfoDao : DaoListBase<UserMonsterLocalInfo>
    {
        public UserMonsterLocalInfoDao()
            : base("UserMonsterLocalInfo.dat")
        {
        }

        public Option<UserMonsterLocalInfo> FindByUserMonsterId(long userMonsterId)
        {
            return Find(info => info.userMonsterId == userMonsterId);
        }

        /// <summary>
        /// Builds the object without storing it; Set must be called to persist it.
        /// </summary>
        public UserMonsterLocalInfo NewUserMonsterLocalInfo(long userMonsterId)
        {
            UserMonsterLocalInfo info = new UserMonsterLocalInfo();
            info.userMonsterId = userMonsterId;
            return info;
        }

        /// <summary>
        /// Does nothing when no record has the id. Otherwise it rewrites the list with every record
        /// of that id swapped for the given object, each in its original position.
        /// </summary>
        public void Replace(UserMonsterLocalInfo userMonsterLocalInfo)
        {
            FindByUserMonsterId(userMonsterLocalInfo.userMonsterId).ForEach(_ => {
                Save(SelectAll().Map(orig => { return orig.userMonsterId != userMonsterLocalInfo.userMonsterId ? orig : userMonsterLocalInfo; }));
            });
        }

        /// <summary>
        /// Existing ids go through Replace. New ones are appended through Add, which reads the file
        /// rather than the cache and then saves.
        /// </summary>
        public void Set(UserMonsterLocalInfo userMonsterLocalInfo)
        {
            Option<UserMonsterLocalInfo> option = FindByUserMonsterId(userMonsterLocalInfo.userMonsterId);
            if (option.IsDefined())
            {
                Replace(userMonsterLocalInfo);
            }
            else
            {
                Add(userMonsterLocalInfo);
            }
        }
    }
}

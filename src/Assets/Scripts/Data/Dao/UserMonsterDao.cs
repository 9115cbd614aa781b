/*
 * Queries and trims the owned-monster list in UserMonster.dat. Each entry is one owned instance
 * with its own id and a nested monster kind; several methods count or select the instances of one
 * kind.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class UserMonsterDao : DaoListBase<UserMonster>
    {
        public UserMonsterDao()
            : base("UserMonster.dat")
        {
        }

        /// <summary>
        /// True when at least one instance of that kind is owned.
        /// </summary>
        public bool IsOwnedByMonsterId(long monsterId)
        {
            return FindByMonsterId(monsterId).IsDefined();
        }

        public long CountByMonsterId(long monsterId)
        {
            return Count(um => { return um.monster.id == monsterId; });
        }

        /// <summary>
        /// 対象のモンスターのうち、以下を満たす所持数を返す
        /// 1）保護状態でないか、
        /// 2）ユーザのリーダが設定しているモンスターでないか
        /// </summary>
        public long CountNotProtectOrLeaderByMonsterId(long monsterId, long leaderUserMonsterId)
        {
            // All three conditions must hold. For example, with three copies of a kind, one
            // protected and one set as leader, the count is 1.
            return Count(
                um =>
                {
                    return
                        um.monster.id == monsterId &&
                        um.protection == false &&
                        um.id != leaderUserMonsterId;
                });
        }

        /// <summary>
        /// Returns the same instances that CountNotProtectOrLeaderByMonsterId counts, as a new list
        /// that is empty when none qualify.
        /// </summary>
        public List<UserMonster> SelectNotProtectOrLeaderByMonsterId(long monsterId, long leaderUserMonsterId)
        {
            return Select(
                um =>
                {
                    return
                        um.monster.id == monsterId &&
                        um.protection == false &&
                        um.id != leaderUserMonsterId;
                });
        }

        /// <summary>
        /// Looks up by instance id, whereas FindByMonsterId looks up by kind.
        /// </summary>
        public Option<UserMonster> FindById(long id)
        {
            return Find(um => um.id == id);
        }

        /// <summary>
        /// Returns the first stored instance of that kind.
        /// </summary>
        public Option<UserMonster> FindByMonsterId(long monsterId)
        {
            return Find(um => um.monster.id == monsterId);
        }

        /// <summary>
        /// Removes the instance with that id and rewrites the whole list.
        /// </summary>
        public void DeleteById(long id)
        {
            List<UserMonster> list = SelectAll().FilterNot(v => v.id == id);
            Save(list);
        }
    }
}

/*
 * Looks up album monsters in the list stored as AlbumMonster.dat and checks ownership by monster
 * id.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Dao
{
    public class AlbumMonsterDao : DaoListBase<AlbumMonster>
    {
        public AlbumMonsterDao()
            : base("AlbumMonster.dat")
        {
        }

        public Option<AlbumMonster> FindOwnedByMonsterId(long monsterId)
        {
            // The given id is compared with the monster's battle image id, and only entries marked
            // as owned can match.
            return Find(a => a.isOwned && a.monster.GetBattleImageId() == monsterId);
        }

        public bool IsOwnedByMonsterId(long id)
        {
            return FindOwnedByMonsterId(id).IsDefined();
        }
    }
}

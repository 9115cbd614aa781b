/*
 * Persists AlbumInfo data through DaoBase under the file name AlbumInfoDao.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class AlbumInfoDao : DaoBase<AlbumInfo>
    {
        public AlbumInfoDao()
            : base("AlbumInfoDao.dat")
        {
        }
    }
}

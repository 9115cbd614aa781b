/*
 * Persists GameConfig data through DaoBase under the file name GameConfig.dat.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Data.Dao
{
    public class GameConfigDao : DaoBase<GameConfig>
    {
        public GameConfigDao()
			: base("GameConfig.dat")
        {
        }
    }
}

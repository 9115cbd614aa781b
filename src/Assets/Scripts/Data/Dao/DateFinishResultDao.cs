/*
 * Persists the DateFinishResult through DaoBase under the file name DateFinishResult.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class DateFinishResultDao : DaoBase<DateFinishResult>
    {
        public DateFinishResultDao()
			: base("DateFinishResult.dat")
        {
        }
    }
}

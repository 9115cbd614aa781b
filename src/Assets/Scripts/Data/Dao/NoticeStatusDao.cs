/*
 * Loads the saved notice status, or a fresh one when none is stored, from NoticeStatus.dat.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Dao
{
    public class NoticeStatusDao : DaoBase<NoticeStatus>
    {
        public NoticeStatusDao()
			: base("NoticeStatus.dat")
        {
        }

        public NoticeStatus LoadOrNew()
        {
            // The default object is not saved here, so nothing is written until a caller saves it.
            return Load().GetOrElse(new NoticeStatus());
        }
    }
}

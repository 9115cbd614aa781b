/*
 * Keeps a single SubTutorialStatus object in SubTutorialStatus.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class SubTutorialStatusDao : DaoBase<SubTutorialStatus>
    {
        public SubTutorialStatusDao()
            : base("SubTutorialStatus.dat")
        {
        }

        /// <summary>
        /// Returns a fresh default status when the file is absent. If the file exists but cannot be
        /// read, LoadOrException throws instead.
        /// </summary>
        public SubTutorialStatus LoadOrNew()
        {
            if (Exists())
            {
                return LoadOrException();
            }
            return new SubTutorialStatus();
        }
    }
}

/*
 * Looks up a help entry by its exact category string in the list stored as Help.dat.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class HelpDao : DaoListBase<Help>
    {
        public HelpDao()
			: base("Help.dat")
        {
        }

        public Option<Help> FindByCategory(string category)
        {
            return Find((h) => h.category == category);
        }
    }
}

/*
 * Persists Configuration data through DaoBase under the file name Configuration.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class ConfigurationDao : DaoBase<Configuration>
    {
        public ConfigurationDao()
			: base("Configuration.dat")
        {
        }
    }
}

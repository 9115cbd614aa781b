/*
 * Persists the ResourceDownloadPlan under the file name Plan.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class ResourceDownloadPlanDao : DaoBase<ResourceDownloadPlan>
    {
        public ResourceDownloadPlanDao()
			: base("Plan.dat")
        {
        }
    }
}

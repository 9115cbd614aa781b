/*
 * Queries the stored banner list by id, by whether a banner is open at a caller-supplied time, and
 * by category together with open state.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Dao
{
    public class BannerDao : DaoListBase<Banner>
    {
        public BannerDao()
            : base("Banner.dat")
        {
        }

        public Option<Banner> FindById(long id)
        {
            return Find((banner) => banner.id == id);
        }

        public List<Banner> FindOpened(DateTime time)
        {
            return Select(banner => banner.IsOpened(time));
        }

        public List<Banner> FindOpenedByCategory(DateTime time, Banner.Category category)
        {
            // Both conditions must hold, so a banner of the right category that is not open at the
            // given time is left out.
            return Select(banner => banner.GetCategory() == category && banner.IsOpened(time));
        }
    }
}

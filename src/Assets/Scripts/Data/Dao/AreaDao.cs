/*
 * Queries the stored area list by id, by category and by open state at a given time, and removes
 * areas by id.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class AreaDao : DaoListBase<Area>
    {
        public AreaDao()
            : base("Area.dat")
        {
        }

        public Option<Area> FindById(long id)
        {
            return Find((area) => area.id == id);
        }

        public List<Area> FindByCategory(Area.Category category)
        {
            // This compares the raw category string with the enum name, whereas
            // FindOpenedByCategory compares the parsed value from GetCategory.
            return Select((area) => area.category == category.ToString());
        }

        public List<Area> FindOpenedByCategory(DateTime time, Area.Category category)
        {
            return Select((area) => area.GetCategory() == category && area.IsOpened(time));
        }

        public void DeleteById(long id)
        {
            // The whole list is saved again without the matching entries, so an unknown id saves
            // the list unchanged.
            var newAreas = SelectAll().FilterNot(area => area.id == id);
            Save(newAreas);
        }
    }
}

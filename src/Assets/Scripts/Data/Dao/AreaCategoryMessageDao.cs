/*
 * Picks one area category message at random from the list stored as AreaCategoryMessage.dat.
 */
using System;
using System.Linq;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class AreaCategoryMessageDao : DaoListBase<AreaCategoryMessage>
    {
        public AreaCategoryMessageDao()
            : base("AreaCategoryMessage.dat")
        {
        }

        public Option<AreaCategoryMessage> Find()
        {
            var list = SelectAll();
            // An empty list gives None. Otherwise the integer Random.Range excludes its upper
            // bound, so with 3 messages the index is 0, 1 or 2.
            if (list.Count <= 0)
            {
                return new None<AreaCategoryMessage>();
            }
            return new Some<AreaCategoryMessage>(list[UnityEngine.Random.Range(0, list.Count)]);
        }
    }
}

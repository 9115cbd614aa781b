/*
 * Records which stories have been read, keyed by the pair of id and type, in StoryRead.dat.
 * Lookups read the base class's cached list, and Save rewrites the whole file.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Dao
{
    public class StoryReadDao : DaoListBase<StoryRead>
    {
        public StoryReadDao()
            : base("StoryRead.dat")
        {
        }

        public Option<StoryRead> FindByIdAndType(long id, string type)
        {
            return Find(sr => { return sr.id == id && sr.type == type; });
        }

        /// <summary>
        /// True when at least one record matches both id and type.
        /// </summary>
        public bool IsReadByIdAndType(long id, string type)
        {
            Option<StoryRead> storyRead = FindByIdAndType(id, type);
            return storyRead.IsDefined();
        }

        /// <summary>
        /// Drops every record with the same id and type before appending the new one, so each pair
        /// is stored at most once and the newest record sits last.
        /// </summary>
        public void Save(long id, string type)
        {
            List<StoryRead> data = SelectAll();

            // 新しいデータ
            var storyRead = new StoryRead
            {
                id = id,
                type = type,
            };

            // 同じIDと種別のものがあれば削除する
            List<StoryRead> newStoryRead = data.Filter(l => l.id != id || l.type != type);

            newStoryRead.Add(storyRead);

            Save(newStoryRead);
        }
    }
}

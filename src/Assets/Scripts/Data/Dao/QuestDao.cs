/*
 * Queries the stored quest list by id, by area, and by area and level, and replaces a stored quest
 * that has the same id.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class QuestDao : DaoListBase<Quest>
    {
        public QuestDao()
			: base("Quest.dat")
        {
        }

        public Option<Quest> FindById(long id)
        {
            return Find((quest) => quest.id == id);
        }

        public List<Quest> FindByAreaId(long areaId)
        {
            return Select((quest) => quest.areaId == areaId);
        }

        public List<Quest> FindByAreaIdAndLevel(long areaId, int level)
        {
            return Select((quest) => quest.areaId == areaId && quest.level == level);
        }

        public void Replace(Quest quest)
        {
            // The file is rewritten only when a quest with this id is already stored; an unknown
            // id is ignored rather than added.
            FindById(quest.id).ForEach( _ =>
            {
                var replaced = SelectAll().Map((orig) =>
                {
                    // Every entry with the same id is swapped for the given quest, and list order
                    // is kept.
                    return orig.id != quest.id ? orig : quest;
                });
                Save(replaced);
            });
        }
    }
}

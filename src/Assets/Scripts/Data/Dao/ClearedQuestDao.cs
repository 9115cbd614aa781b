/*
 * Records which quests have been cleared, as a stored list of quest ids in ClearedQuest.dat.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
    public class ClearedQuestDao : DaoListBase<ClearedQuest>
    {
        public ClearedQuestDao()
			: base("ClearedQuest.dat")
        {
        }

        public Option<ClearedQuest> FindById(long id)
        {
            return Find((l) => l.id == id);
        }

        public bool IsClearedByQuestId(long id)
        {
            var q = FindById(id);
            return q.IsDefined();
        }

        /// <summary>
        /// Any entry with the same id is removed before the new one is appended, so adding a quest
        /// twice keeps a single entry. The whole list is saved again on each call.
        /// </summary>
        public void Add(long questId)
        {
            var list = SelectAll();
            var clearedQuest = new ClearedQuest();
            clearedQuest.id = questId;
            var newList = list.Filter(l => l.id != questId);
            newList.Add(clearedQuest);
            Save(newList);
        }
    }
}

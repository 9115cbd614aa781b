/*
 * Records which quests have been played, as area id and quest id pairs in PlayedQuest.dat. It
 * answers whether an area or a quest has any play record.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class PlayedQuestDao : DaoListBase<PlayedQuest>
    {
        public PlayedQuestDao()
			: base("PlayedQuest.dat")
        {
        }

        public Option<PlayedQuest> FindByQuestId(long id)
        {
            return Find((pq) => pq.questId == id);
        }

        public List<PlayedQuest> FindByAreaId(long id)
        {
            return Select((pq) => pq.areaId == id);
        }

        public bool IsPlayedByAreaId(long id)
        {
            var p = FindByAreaId(id);
            // An area counts as played if at least one record carries its id.
            if (p.IsEmpty())
            {
                return false;
            }
            return true;
        }

        public bool IsPlayedByQuestId(long id)
        {
            var q = FindByQuestId(id);
            return q.IsDefined();
        }

        /// <summary>
        /// The area and quest pair is the key. A record with the same pair is dropped before the
        /// new one is appended, so adding the same pair twice leaves one record.
        /// </summary>
        public void Add(long areaId, long questId)
        {
            var list = SelectAll();
            var playedQuest = new PlayedQuest();
            playedQuest.areaId = areaId;
            playedQuest.questId = questId;
            var newList = list.Filter((l) => !(l.areaId == areaId && l.questId == questId));
            newList.Add(playedQuest);
            Save(newList);
        }

        public void AddAll(List<UniRx.Tuple<long, long>> entry)
        {
            var list = SelectAll();
            // Each tuple is read as (area id, quest id).
            var addPlayedQuests = entry.Map((l) =>
            {
                var pq = new PlayedQuest();
                pq.areaId = l.Item1;
                pq.questId = l.Item2;
                return pq;
            });
            // Stored records whose pair is not in the batch are kept, the whole batch is appended,
            // and the list is saved once. Example: stored (1,10),(1,11) with batch (1,11),(2,20)
            // gives (1,10),(1,11),(2,20).
            var notAddList = list.FilterNot(l => addPlayedQuests.Exists(ll => ll.areaId == l.areaId && ll.questId == l.questId));
            notAddList.AddRange(addPlayedQuests);
            Save(notAddList);
        }
    }
}

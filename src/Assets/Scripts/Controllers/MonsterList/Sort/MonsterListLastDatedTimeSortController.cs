/*
 * Sorts by last dated time, newest first, and falls back to got time, newest first.
 */
using System.Collections.Generic;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using System;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListLastDatedTimeSortController : MonsterListSortOptionController
	{
		private UserMonsterLocalInfoService userMonsterLocalInfoService;

		private void Awake()
		{
			userMonsterLocalInfoService = new UserMonsterLocalInfoService();
		}

		public override Kind GetKind()
		{
			return Kind.LastDatedTime;
		}

		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			// The cache is rebuilt on every Sort from the local info service and holds only
			// monsters with a recorded time. Dictionary.Add throws if the same user monster id
			// appears twice in the list.
			var cache = new Dictionary<long, DateTime>();
			userMonsters.ForEach (userMonster => {
				var userMonsterId = userMonster.UserMonster.id;
				Option<DateTime> lastDatedTime = userMonsterLocalInfoService.GetLastDatedTime(userMonsterId);
				if (lastDatedTime.IsDefined()) {
					cache.Add(userMonsterId, lastDatedTime.Get());
				}
			});
			var monsterListComparators = new List<MonsterListComparator>() {
				new LastDatedTimeComparator(MonsterListComparator.Order.Desc, cache),
				new GotTimeComparator(MonsterListComparator.Order.Desc)
			};
			SortByComparator(userMonsters, monsterListComparators);
		}
	}
}

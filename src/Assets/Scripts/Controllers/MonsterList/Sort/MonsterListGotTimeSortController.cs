/*
 * Sorts newest first by got time. Because the Desc comparator swaps its arguments, ties also go to
 * the higher user monster id first. The chain is built in Awake.
 */
using System.Collections.Generic;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListGotTimeSortController : MonsterListSortOptionController
	{
		private List<MonsterListComparator> monsterListComparators;

		public override Kind GetKind()
		{
			return Kind.GotTime;
		}

		public void Awake()
		{
			monsterListComparators = new List<MonsterListComparator>() {
				new GotTimeComparator (MonsterListComparator.Order.Desc)};
		}

		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			SortByComparator(userMonsters, monsterListComparators);
		}
	}
}

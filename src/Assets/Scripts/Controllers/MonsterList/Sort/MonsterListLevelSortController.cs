/*
 * Sorts by level descending, then element ascending, rarity descending, displayOrder and master id
 * ascending, and got time ascending. Awake builds the chain before Sort can use it.
 */
using System.Collections.Generic;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListLevelSortController : MonsterListSortOptionController
	{
		private List<MonsterListComparator> monsterListComparators;

		public override Kind GetKind()
		{
			return Kind.Level;
		}

		public void Awake()
		{
			monsterListComparators = new List<MonsterListComparator>() {
				new LevelComparator(MonsterListComparator.Order.Desc),
				new ElementComparator(MonsterListComparator.Order.Asc),
				new RarityComparator(MonsterListComparator.Order.Desc),
				new CharacterIdComparator(MonsterListComparator.Order.Asc),
				new GotTimeComparator(MonsterListComparator.Order.Asc)
			};
		}

		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			SortByComparator(userMonsters, monsterListComparators);
		}
	}
}

/*
 * Sorts album entries by rarity descending, then by displayOrder descending (b minus a), then by
 * master monster id ascending. It uses one inline comparison rather than the comparator chain.
 */
using System.Collections.Generic;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class AlbumMonsterListRaritySortController : MonsterListSortOptionController
	{
		public override Kind GetKind()
		{
			return Kind.Rarity;
		}

		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			userMonsters.Sort((a, b) => {
				var tmp1 = b.UserMonster.monster.rarity - a.UserMonster.monster.rarity;
				if (tmp1 == 0) {
					var tmp2 = b.UserMonster.monster.displayOrder - a.UserMonster.monster.displayOrder;
					if (tmp2 == 0) {
						var tmp3 = a.UserMonster.monster.id - b.UserMonster.monster.id;
						return (int)tmp3;
					}
					return (int)tmp2;
				}
				return tmp1;
			});
		}
	}
}

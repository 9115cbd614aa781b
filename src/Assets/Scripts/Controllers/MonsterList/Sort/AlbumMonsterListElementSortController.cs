/*
 * Sorts album entries by element sort number ascending, then by the master monster's displayOrder
 * ascending, then by master monster id ascending. It uses one inline comparison rather than the
 * comparator chain.
 */
using System.Collections.Generic;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class AlbumMonsterListElementSortController : MonsterListSortOptionController
	{
		public override Kind GetKind()
		{
			return Kind.Element;
		}

		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			userMonsters.Sort((a, b) => {
				var tmp1 = Elements.GetSortNum(a.UserMonster.monster.GetElement()) - Elements.GetSortNum(b.UserMonster.monster.GetElement());
				if (tmp1 == 0) {
					var tmp2 = a.UserMonster.monster.displayOrder - b.UserMonster.monster.displayOrder;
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

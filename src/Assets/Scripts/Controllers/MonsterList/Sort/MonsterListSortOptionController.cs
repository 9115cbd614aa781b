/*
 * Defines a tappable sort option and a chain of comparators for sorting owned monsters. A tap
 * passes the option itself to subscribers, On and Off toggle its check mark, and each subclass
 * reports its Kind and usually sorts through SortByComparator. Each comparator computes a
 * difference in DoCompare, and Compare applies the chosen order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public abstract class MonsterListSortOptionController : SelririxMonoBehaviour
	{
		public enum Kind {Rarity, Level, Element, LoveLevel, GotTime, LastDatedTime};

		/// <summary>
		/// This starts as an empty delegate so OnTap can invoke it with no subscribers.
		/// </summary>
		private Action<MonsterListSortOptionController> onTapHandler = c => {};

		public GameObject checkMark;

		private bool on;

		public event Action<MonsterListSortOptionController> onTap
		{
			add {
				onTapHandler += value;
			}
			remove {
				onTapHandler -= value;
			}
		}

		public void OnTap()
		{
			onTapHandler(this);
		}

		public void On()
		{
			on = true;
			if (checkMark != null) {
				checkMark.SetActive(true);
			}
		}

		public void Off()
		{
			on = false;
			if (checkMark != null) {
				checkMark.SetActive(false);
			}
		}

		public virtual void Sort(List<WrappedUserMonster> userMonsters)
		{
		}

		public abstract Kind GetKind();

		/// <summary>
		/// For each pair, the comparators are scanned in list order and the first one returning
		/// nonzero decides, so that comparator is evaluated twice. If every comparator ties, the
		/// user monster ids decide, ascending.
		/// </summary>
		protected void SortByComparator(List<WrappedUserMonster> userMonsters, List<MonsterListComparator> monsterListComparators)
		{
			userMonsters.Sort((a, b) => {
				var comparator = monsterListComparators.Find(l => {
					return l.Compare(a, b) != 0;
				});
				if (comparator == null) {
					return (int)(a.UserMonster.id - b.UserMonster.id);
				}
				return comparator.Compare(a, b);
			});
		}
	}

	public abstract class MonsterListComparator
	{
		public enum Order {Desc, Asc};

		private Order order;

		protected abstract int DoCompare(WrappedUserMonster a, WrappedUserMonster b);

		public MonsterListComparator(Order order)
		{
			this.order = order;
		}

		protected bool IsAsc()
		{
			return order == Order.Desc;
		}

		protected bool IsDesc()
		{
			return order == Order.Desc;
		}

		/// <summary>
		/// With Order.Desc the arguments are swapped, so larger values sort first; with Order.Asc
		/// they pass unchanged, so smaller values sort first. For levels 5 and 3, Desc returns 3 −
		/// 5 = −2, which places the level-5 monster first.
		/// </summary>
		public int Compare(WrappedUserMonster a, WrappedUserMonster b)
		{
			if (IsAsc()) {
				return DoCompare(b, a);
			} else {
				return DoCompare(a, b);
			}
		}
	}

	public class LevelComparator : MonsterListComparator
	{
		public LevelComparator(Order order) : base(order) {}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return a.UserMonster.level - b.UserMonster.level;
		}
	}

	public class ElementComparator : MonsterListComparator
	{
		public ElementComparator(Order order) : base(order) {}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return Elements.GetSortNum(a.UserMonster.monster.GetElement()) - Elements.GetSortNum(b.UserMonster.monster.GetElement());
		}
	}

	public class RarityComparator : MonsterListComparator
	{
		public RarityComparator(Order order) : base(order) {}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return a.UserMonster.monster.rarity - b.UserMonster.monster.rarity;
		}
	}

	public class CharacterIdComparator : MonsterListComparator
	{
		public CharacterIdComparator(Order order) : base(order) {}

		/// <summary>
		/// Orders by the master monster's displayOrder, then by master monster id.
		/// </summary>
		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			var displayOrder = a.UserMonster.monster.displayOrder - b.UserMonster.monster.displayOrder;
			if (displayOrder == 0) {
				return (int)(a.UserMonster.monster.id - b.UserMonster.monster.id);
			}
			return (int)displayOrder;
		}
	}

	public class LoveLevelComparator : MonsterListComparator
	{
		public LoveLevelComparator(Order order) : base(order) {}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return a.UserMonster.currentLoveLevel.level - b.UserMonster.currentLoveLevel.level;
		}
	}

	public class GotTimeComparator : MonsterListComparator
	{
		public GotTimeComparator(Order order) : base(order) {}

		/// <summary>
		/// Only 1 or −1 comes from the time difference, whatever its size. Equal times fall back to
		/// the user monster id difference.
		/// </summary>
		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			var tmp1 = a.GotTime.Subtract(b.GotTime).TotalMilliseconds;
			if (tmp1 == 0) {
				return (int)(a.UserMonster.id - b.UserMonster.id);
			}
			return tmp1 > 0 ? 1 : -1;
		}
	}
}

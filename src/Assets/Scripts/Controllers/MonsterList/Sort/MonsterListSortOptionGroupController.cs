/*
 * Sorts and selects monster list options. LastDatedTimeComparator orders user monsters by a per-id
 * timestamp that it looks up in a dictionary supplied by the caller. The group controller keeps
 * one of its sort option controllers switched on. A tap on an option reaches OnChange through that
 * option's onTap event; OnChange flips the On/Off states and raises onSortOptionChange. SetCurrent
 * and SetCurrentByIndex switch options without raising that event.
 */
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	using UniRx;
	using UnityEngine;
	using System.Runtime.CompilerServices;
	using Selririx.Framework;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using UnityEngine.UI;

	public class LastDatedTimeComparator : MonsterListComparator
	{

		private Dictionary<long, DateTime> cache = new Dictionary<long, DateTime> ();

		public LastDatedTimeComparator (Order order, Dictionary<long, DateTime> cache) : base (order)
		{
			this.cache = cache;
		}

		/// <summary>
		/// A monster with a cached time compares greater than one without, and of two cached times
		/// the later one compares greater, judged by the sign of the millisecond difference. For
		/// example, a at 12:00:01 and b at 12:00:00 give +1000, so the result is 1. Two missing
		/// times, or two equal times, return 0.
		/// </summary>
		override protected int DoCompare (WrappedUserMonster a, WrappedUserMonster b)
		{
			Selririx.Moefan.Utils.Option<DateTime> aa = cache.GetValueOption (a.UserMonster.id);
			Selririx.Moefan.Utils.Option<DateTime> bb = cache.GetValueOption (b.UserMonster.id);

			if (aa.IsDefined () && !bb.IsDefined ()) {
				return 1;
			} else if (!aa.IsDefined () && bb.IsDefined ()) {
				return -1;
			} else if (aa.IsDefined () && bb.IsDefined ()) {
				var diff = aa.Get ().Subtract (bb.Get ()).TotalMilliseconds;

				// aが新しい 1
				// aが古い -1

				if (diff != 0) {
					return diff > 0 ? 1 : -1;
				}
			}

			return 0;
		}
	}

	public class MonsterListSortOptionGroupController : SelririxMonoBehaviour
	{
		public MonsterListSortOptionController[] monsterListSortOptionControllers;
		private MonsterListSortOptionController current = null;

		public event Action <MonsterListSortOptionGroupController, MonsterListSortOptionController> onSortOptionChange = (g, o) => {};

		/// <summary>
		/// Every option starts off and subscribed to OnChange, then the first one is switched on;
		/// no onSortOptionChange fires here because SetCurrent never raises it.
		/// </summary>
		public void Awake ()
		{
			monsterListSortOptionControllers.ForEach (c => {
				c.Off ();
				c.onTap += OnChange;
			});

			SetCurrentByIndex (0);
		}

		public MonsterListSortOptionController GetCurrent()
		{
			return current;
		}

		/// <summary>
		/// Pairs each option with its array position and returns the position of the current one;
		/// for example, it returns 1 when the second option is on.
		/// </summary>
		public int GetCurrentAsIndex()
		{
			var current = GetCurrent();
			return new List<MonsterListSortOptionController>(monsterListSortOptionControllers)
				.ZipWithIndex()
				.Find(t => t.Item1 == current)
				.Item2;
		}

		public void SetCurrent (MonsterListSortOptionController monsterListSortOptionController)
		{
			new List<MonsterListSortOptionController> (monsterListSortOptionControllers).ForEach (c => c.Off ());
			current = monsterListSortOptionController;
			current.On ();
		}

		public void SetCurrentByIndex (int idx)
		{
			SetCurrent (monsterListSortOptionControllers [idx]);
		}

		/// <summary>
		/// A tap on the option that is already on is ignored, so listeners hear only real changes.
		/// </summary>
		public void OnChange (MonsterListSortOptionController controller)
		{
			if (current == controller) {
				return;
			}

			current = controller;

			foreach (var c in monsterListSortOptionControllers) {
				if (c == current) {
					c.On ();
				}
				else {
					c.Off ();
				}
			}

			onSortOptionChange (this, current);
		}
	}
}

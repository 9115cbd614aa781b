/*
 * Area entity whose availability combines a text time window, optional open ranges and optional
 * weekdays, plus key and per-level team capacity lookups. IsOpened joins the checks: OpenTime and
 * CloseTime are parsed through BaseEntity on every call, then the open-range and weekday filters
 * run, each treating a null field as no restriction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class Area : BaseEntity
	{
		public enum Category
		{
			Normal,
			Special
		}

		public long id;
		public string name;
		public string description;
		public string timeline;
		public string voiceId;
		public string category;
		public int displayOrder;
		public AreaKey areaKey;
		public List<OpenRange> openRanges;
		public string daysOfWeek;
		public long backgroundImageId;
		public string openTime;
		public string closeTime;
		public List<AreaTeamCapacity> capacities;

		public List<DayOfWeek> DaysOfWeek
		{
			get
			{
				// Null yields an empty list; otherwise the text is split on commas, and each part
				// is trimmed and mapped by DateUtil.GetDayOfWeek.
				if (this.daysOfWeek == null)
				{
					return new List<DayOfWeek>();
				}
				else
				{
					List<DayOfWeek> dayOfWeeks = new List<DayOfWeek>();
					string[] array = this.daysOfWeek.Split(',');
					foreach (string s in array)
					{
						dayOfWeeks.Add(DateUtil.GetDayOfWeek(s.Trim()));
					}
					return dayOfWeeks;
				}
			}
		}

		public DateTime OpenTime { get { return Parse(this.openTime); } }
		public DateTime CloseTime { get { return Parse(this.closeTime); } }

		public bool IsNeedAreKey()
		{
			if (this.areaKey == null)
			{
				return false;
			}
			return true;
		}

		public Option<AreaKey> AreaKey
		{
			get
			{
				if (this.areaKey == null)
				{
					return new None<AreaKey>();
				}
				return new Some<AreaKey>(this.areaKey);
			}
		}

		private bool IsInDaysOfWeek(DateTime time)
		{
			// Checks the raw field, so null means every day rather than the empty list that
			// DaysOfWeek would give.
			if (this.daysOfWeek == null)
			{
				return true;
			}
			return DateUtil.IsInDaysOfWeek(this.DaysOfWeek, time);
		}

		private bool IsInOpenRanges(DateTime time)
		{
			// Null means no restriction, but an empty list matches nothing and keeps the area
			// closed.
			if (this.openRanges == null)
			{
				return true;
			}
			foreach (OpenRange range in this.openRanges)
			{
				if (range.IsInRange(time))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first range containing the time, or None when there are no ranges or none
		/// match.
		/// </summary>
		public Option<OpenRange> CurrentOpenRange(DateTime time)
		{
			if (this.openRanges == null)
			{
				return new None<OpenRange>();
			}
			foreach (OpenRange range in this.openRanges)
			{
				if (range.IsInRange(time))
				{
					return new Some<OpenRange>(range);
				}
			}
			return new None<OpenRange>();
		}

		public bool IsOpened(DateTime time)
		{
			// The window is half-open: open at exactly OpenTime, closed at exactly CloseTime.
			if (this.OpenTime <= time && time < this.CloseTime && IsInOpenRanges(time) && IsInDaysOfWeek(time))
			{
				return true;
			}
			return false;
		}

		public Category GetCategory()
		{
			return GetCategory(this.category);
		}

		public static Category GetCategory(string name)
		{
			// Exact, case-sensitive match; any other string throws.
			switch (name)
			{
				case "Normal":
					return Category.Normal;
				case "Special":
					return Category.Special;
				default:
					throw new InvalidEnumArgumentException();
			}
		}

		public int GetCapacity(int level)
		{
			// The first entry with the level wins; no match throws InvalidOperationException.
			foreach (AreaTeamCapacity capacity in this.capacities)
			{
				if (capacity.level == level)
				{
					return capacity.capacity;
				}
			}
			throw new InvalidOperationException("There is no value to match the level.");
		}
	}
}

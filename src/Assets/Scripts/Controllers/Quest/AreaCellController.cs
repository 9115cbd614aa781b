/*
 * Renders one quest-area cell and decides whether it is locked, new, and how long until it closes.
 * SetArea stores the area and calls Renewal, which reloads the user's key and unlock records from
 * the DAOs created in Awake before refreshing the icons and the timer. UpdateRemainTime picks one
 * deadline by priority (an active unlock, then the current open range, then the weekday schedule,
 * then the fixed close time), shows the largest non-zero unit of the remaining span, and returns
 * true once that span reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Data.Dao;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Quest
{
	[RequireComponent(typeof(Button))]
	public class AreaCellController : SelririxMonoBehaviour
	{
		public Text nameText;
		public Image newIconImage;

		public Image keyIconImage;
		// 受付時間 ************
		public GameObject timeObject;
		public Text timeText;
		public Image timeUnitDayImage;
		public Image timeUnitHourImage;
		public Image timeUnitMinuteImage;
		// *****************
		public Area area { get; private set; }
		public Option<UserAreaKey> userAreaKey { get; private set; }
		public List<UserUnlockArea> userUnlockAreas { get; private set; }

		private PlayedQuestDao playedQuestDao;
		private UserUnlockAreaDao userUnlockAreaDao;
		private UserAreaKeyDao userAreaKeyDao;

		public event Action<AreaCellController> onTap {
			add { _onTap += value; }
			remove { _onTap -= value; }
		}
		/// <summary>
		/// Starts as a no-op delegate so OnTap can invoke it with no subscribers.
		/// </summary>
		private Action<AreaCellController> _onTap = (e) => { };

		private void Awake()
		{
			playedQuestDao = new PlayedQuestDao();
			userUnlockAreaDao = new UserUnlockAreaDao();
			userAreaKeyDao = new UserAreaKeyDao();
		}

		public void OnTap()
		{
			_onTap(this);
		}

		public void SetArea(Area area)
		{
			this.area = area;
			Renewal();
		}

		public void Renewal()
		{
			// The key record is looked up only when the area defines a key; otherwise userAreaKey
			// stays empty.
			userAreaKey = (area.AreaKey).FlatMap(k => userAreaKeyDao.SelectByKeyId(k.id));
			userUnlockAreas = userUnlockAreaDao.SelectByAreaId(area.id);

			nameText.text = area.name;
			newIconImage.enabled = !playedQuestDao.IsPlayedByAreaId(area.id);
			keyIconImage.enabled = IsLocked();

			UpdateRemainTime();
		}

		/// <summary>
		/// 鍵が必要ならtrueを返す
		/// </summary>	
		public bool IsLocked()
		{
			// Locked means the area needs a key and none of its unlock records has an expiry still
			// in the future.
			if (!area.IsNeedAreKey())
			{
				return false;
			}

			return !UnlockExpiryTime().IsDefined();
		}

		/// <summary>
		/// エリア解放可能な有効期限を返す
		/// </summary>	
		private Option<DateTime> UnlockExpiryTime()
		{
			// Returns the first unlock expiry later than now, in record order, or none when there
			// are no records or all have passed.
			var times = userUnlockAreas.Map(un => un.ExpiryTime());
			if (times.Count == 0)
			{
				return new None<DateTime>();
			}
			return times.FindOption(t => t > DateTime.Now);
		}

		/// <summary>
		/// 鍵を取得していたらtrueを返す
		/// </summary>
		public bool HasKey()
		{
			return userAreaKey.IsDefined();
		}

		/// <summary>
		/// 鍵を取得していたら所有数を返す
		/// </summary>
		public int KeyCount()
		{
			// Zero when the user holds no key for this area.
			return userAreaKey.Map(k => StructUtil.Wrap(k.count)).GetOrElse(0);
		}

		/// <summary>
		/// 現在の閉鎖時間との差を計算し、表示時間を更新する
		/// </summary>
		public bool UpdateRemainTime()
		{
			// Returns true only when the chosen deadline has been reached.
			var now = DateTime.Now;

			// エリア鍵の有効期限を優先して判定
			Option<DateTime> unlockExpiry = UnlockExpiryTime();
			if (unlockExpiry.IsDefined()) {
				var diffTime = unlockExpiry.Get() - now;
				// The inner overload hides the whole cell at zero; here a finished unlock shows
				// the cell again instead of leaving it hidden.
				var finished = UpdateRemainTime(diffTime);
				if (finished) {
					gameObject.SetActive(true);
					keyIconImage.enabled = true; // 鍵アイコンが非アクティブになってるだろうから再アクティブ化
				}
				return finished;
			}

			// 公開範囲
			var openRangeOption = area.CurrentOpenRange(now);
			if (openRangeOption.IsDefined())
			{
				return UpdateRemainTimeForOpenRange(now, openRangeOption.GetOrException(null));
			}

			// 公開日付
			List<DayOfWeek> daysOfWeek = area.DaysOfWeek;
			if (!daysOfWeek.IsEmpty())
			{
				return UpdateRemainTimeForDaysOfWeek(now, daysOfWeek);
			}

			// 公開時間
			return UpdateRemainTimeForCloseTime(now);
		}

		private bool UpdateRemainTimeForDaysOfWeek(DateTime now, List<DayOfWeek> daysOfWeek)
		{
			// Counts consecutive open weekdays starting today (at most 7) and measures the time to
			// midnight after that run. E.g. Monday 15:00 with Monday and Tuesday open: addDays is
			// 2, the target is Wednesday 00:00, the span is 1 day 9 hours.
			int addDays = 0;
			for (int i = 0; i < 7; ++i)
			{
				if (!DateUtil.IsInDaysOfWeek(daysOfWeek, now.AddDays(i)))
				{
					break;
				}
				++addDays;
			}
			
			var diffTime = now.AddDays(addDays).Date - now;
			return UpdateRemainTime(diffTime);
		}

		private bool UpdateRemainTimeForOpenRange(DateTime now, OpenRange openRange)
		{
			var diffTime = openRange.GetRange().NextEndTime(now) - now;
			return UpdateRemainTime(diffTime);
		}

		private bool UpdateRemainTimeForCloseTime(DateTime now)
		{
			var diffTime = area.CloseTime - now;
			return UpdateRemainTime(diffTime);
		}

		private bool UpdateRemainTime(TimeSpan diffTime)
		{
			// Shows only the largest non-zero unit, truncated: 2 days 5 hours shows 2 with the day
			// icon, 3 hours 40 minutes shows 3 with the hour icon. Spans of 99 days or more hide
			// the timer but keep the cell.
			if (diffTime.Days != 0)
			{
				if (diffTime.Days >= 99)
				{
					timeObject.SetActive(false);

					return false;
				}

				timeObject.SetActive(true);
				timeText.text = String.Format("{0}", diffTime.Days);
				timeUnitDayImage.enabled = true;
				timeUnitHourImage.enabled = false;
				timeUnitMinuteImage.enabled = false;

				return false;
			}

			if (diffTime.Hours != 0)
			{
				timeObject.SetActive(true);
				timeText.text = String.Format("{0}", diffTime.Hours);
				timeUnitDayImage.enabled = false;
				timeUnitHourImage.enabled = true;
				timeUnitMinuteImage.enabled = false;

				return false;
			}

			if (diffTime.Minutes != 0)
			{
				timeObject.SetActive(true);
				timeText.text = String.Format("{0}", diffTime.Minutes);
				timeUnitDayImage.enabled = false;
				timeUnitHourImage.enabled = false;
				timeUnitMinuteImage.enabled = true;

				return false;
			}

			// Under a minute with seconds left shows 0 with the minute icon.
			if (diffTime.Seconds != 0)
			{
				timeObject.SetActive(true);
				timeText.text = String.Format("{0}", 0);
				timeUnitDayImage.enabled = false;
				timeUnitHourImage.enabled = false;
				timeUnitMinuteImage.enabled = true;

				return false;
			}

			// これ以外は期限切れ
			timeObject.SetActive(false);
			// Only a span of exactly zero in every unit hides the cell and reports expiry.
			gameObject.SetActive(false);
			return true;
		}

		public Button GetTapButton()
		{
			// Relies on the Button that RequireComponent guarantees on this object.
			return GetComponent(typeof(Button)) as Button;
		}
	}
}

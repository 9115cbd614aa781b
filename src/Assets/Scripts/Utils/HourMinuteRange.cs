/*
 * Models a daily time window given as two "HHmm" strings placed on the calendar day of a base
 * time, and answers whether a moment falls inside it and when it next ends. The constructor parses
 * begin and end into HourMinute values. Initialize then turns them into DateTimes on that base day
 * and flags a window as crossing midnight when its end minute is less than its begin minute.
 * IsInRange and NextEndTime read only these precomputed fields, and no public member re-runs
 * Initialize.
 */
using System;

namespace Selririx.Moefan.Utils
{
	public class HourMinuteRange
	{
		public class HourMinute {
            public int hour;
            public int minute;
            private int totalMinute;

            public HourMinute(int hour, int minute)
            {
                this.hour = hour;
                this.minute = minute;
                Initialize();
            }

            public HourMinute(DateTime date)
            {
                this.hour = Int32.Parse(date.ToString("%H"));
                this.minute = Int32.Parse(date.ToString("%m"));
                Initialize();
            }

            public HourMinute(string time)
            {
                // Reads the first two characters as hours and the next two as minutes, so "0930"
                // gives 9:30; a string shorter than four characters makes Substring throw.
                this.hour = Int32.Parse(time.Substring(0, 2));
                this.minute = Int32.Parse(time.Substring(2, 2));
                Initialize();
            }

            public int TotalMinute
            {
                get {
                    return totalMinute;
                }
            }

            private void Initialize()
            {
                totalMinute = hour * 60 + minute;
            }
		}

        public DateTime baseTime;
		public HourMinute begin;
		public HourMinute end;

        public bool isOverDate;

		private DateTime baseDay;
		private DateTime beginTime;
		private DateTime endTime;

		public HourMinuteRange (DateTime baseTime, string begin, string end){
            this.baseTime = baseTime;
			this.begin = new HourMinute(begin);
			this.end = new HourMinute(end);
            Initialize();
		}

        /// <summary>
        ///     指定時間内の終了時刻を取得する。
        ///     指定時間が終了時刻を過ぎてる場合は、次の日の終了日時を取得する
        /// </summary>
        public DateTime NextEndTime(DateTime now)
        {
            if (now >= endTime)
            {
                return endTime.AddDays(1);
            }
            return endTime;
        }

        private void Initialize()
        {
            // For "2200" to "0300" the end is 180 minutes and the begin is 1320, so the window is
            // treated as wrapping past midnight.
            isOverDate = end.TotalMinute < begin.TotalMinute;
            baseDay = baseTime.Date;
            beginTime = baseDay.AddHours(begin.hour).AddMinutes(begin.minute);
            endTime = baseDay.AddHours(end.hour).AddMinutes(end.minute);
        }

        public bool IsInRange(DateTime now)
        {
            if (isOverDate)
            {
                return (beginTime <= now && baseDay.AddDays(1) > now) || (baseDay <= now && endTime > now);
            }
            return beginTime <= now && endTime > now;
        }
	}
}

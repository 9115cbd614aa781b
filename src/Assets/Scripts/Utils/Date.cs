/*
 * Weekday helpers that map three-letter day names to DayOfWeek values and test a date's weekday
 * against one day or a list of days.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Utils
{
    public class DateUtil
    {
        public static System.DayOfWeek GetDayOfWeek(string name)
        {
            // Matching is case-sensitive: "Mon" gives Monday, while "mon" or "Monday" throws
            // InvalidOperationException.
            switch (name)
            {
                case "Sun": return DayOfWeek.Sunday;
                case "Mon": return DayOfWeek.Monday;
                case "Tue": return DayOfWeek.Tuesday;
                case "Wed": return DayOfWeek.Wednesday;
                case "Thu": return DayOfWeek.Thursday;
                case "Fri": return DayOfWeek.Friday;
                case "Sat": return DayOfWeek.Saturday;
                default:
                    throw new System.InvalidOperationException();
            }
        }
        /// <summary>
        /// 曜日一致判定
        /// </summary>
        public static bool IsSameDayOfWeek(DayOfWeek dayOfWeek, DateTime dateTime)
        {
            return dayOfWeek == dateTime.DayOfWeek;
        }

        /// <summary>
        /// 曜日リストの中に含まれているかを判定
        /// </summary>
        public static bool IsInDaysOfWeek(List<DayOfWeek> daysOfWeek, DateTime dateTime)
        {
            // A linear scan: an empty list gives false, and a null list throws at the foreach.
            foreach (DayOfWeek dayOfWeek in daysOfWeek)
            {
                if (dayOfWeek == dateTime.DayOfWeek)
                    return true;
            }
            return false;
        }

    }
}

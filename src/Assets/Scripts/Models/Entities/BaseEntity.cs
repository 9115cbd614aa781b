/*
 * Base for entities whose times arrive as text; both Parse overloads use the fixed pattern
 * yyyy-MM-dd HH:mm:ss, and parsing is strict and uses the invariant culture.
 */
using System;
using System.Globalization;

namespace Selririx.Moefan.Models.Entities
{
	public class BaseEntity
	{
		protected static readonly string DateFormat = "yyyy-MM-dd HH:mm:ss";

		protected DateTime Parse(string date)
		{
			return DateTime.ParseExact(date, DateFormat, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
		}

		protected string Parse(DateTime date)
		{
			return date.ToString(DateFormat);
		}
	}
}

/*
 * Keeps a local record for one user monster.
 */
using System;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class UserMonsterLocalInfo
	{
		public long userMonsterId;
		public string lastDatedTime;

		public Option<DateTime> LastDatedTime {
			get {
				// Null or empty text gives None; any other text goes to DateTime.Parse, which
				// throws on text it cannot read as a date.
				if( !lastDatedTime.IsNullOrEmpty() ) {
					return new Some<DateTime>( DateTime.Parse( lastDatedTime ) );
				}
				return new None<DateTime>();
			}
		}
	}
}

/*
 * Tracks an area's unlock countdown as a base time string plus remaining seconds, from which the
 * expiry moment is derived.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
	public class UserUnlockArea : BaseEntity
	{			
		public long areaId;
		public long unlockRemainingSeconds;
		public string baseTime;
		
		public void SetUserUnlockArea( long areaId, long unlockRemainingSeconds, DateTime baseTime )
		{
			this.areaId = areaId;
			this.unlockRemainingSeconds = unlockRemainingSeconds;
			// Parse with a DateTime yields the string form that GetBaseTime parses back.
			this.baseTime = Parse( baseTime );
		}
		
		public DateTime ExpiryTime()
		{
			var t = GetBaseTime();
			return t.AddSeconds( unlockRemainingSeconds );
		}
		
		public DateTime GetBaseTime()
		{
			return Parse( baseTime );
		}
	}
}

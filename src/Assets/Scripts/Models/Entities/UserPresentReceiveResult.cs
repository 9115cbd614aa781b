/*
 * Holds the outcome of receiving presents: the updated user, the monsters received, the remaining
 * presents and one outcome per present. Each Result keeps status and reason as strings and maps
 * them to enums only when asked.
 */
using System.Collections.Generic;
using System;

namespace Selririx.Moefan.Models.Entities
{
	public class UserPresentReceiveResult
	{
		public User user;
		public List<UserMonster> receivedUserMonsters;
		public List<UserPresent> userPresents;
		public List<Result> results;
		
		public class Result
		{
			public enum Status
			{
				Receive,
				Skip,
			}
			
			public enum Reason
			{
				MonsterStockFull,
			}
			
			public string status;
			public string reason;
			public UserPresent userPresent;
			
			public Status GetStatus()
			{
				return GetStatus( status );
			}
			
			/// <summary>
			/// Throws through GetReason(string) when reason is null or not a known name.
			/// </summary>
			public Reason GetReason()
			{
				return GetReason( reason );
			}
			
			public static Status GetStatus( String name )
			{
				// Matching is exact and case-sensitive; any other name, null included, falls to
				// default and throws.
				switch( name ) {
					case "Receive": return Status.Receive;
					case "Skip": return Status.Skip;
					default: throw new System.ComponentModel.InvalidEnumArgumentException( name );
				}
			}

			public static Reason GetReason( String name )
			{
				switch( name ) {
					case "MonsterStockFull": return Reason.MonsterStockFull;
					default: throw new System.ComponentModel.InvalidEnumArgumentException( name );
				}
			}
		}
	}
}

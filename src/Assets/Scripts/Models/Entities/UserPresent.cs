/*
 * Models a present waiting to be received, with an expiry check and optional views of its fields.
 * Each Option property reads the kind through Item.GetKind from the itemKind string. It returns
 * None when that field does not apply to the kind, so callers get Some only for relevant data.
 * Expiry parsing goes through the Parse inherited from BaseEntity.
 */
using System;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Models.Entities
{
	public class UserPresent : BaseEntity
	{
		public long id;
		public string itemKind;
		public long itemId;
		public long itemCount;
		public int monsterLevel;
		public int monsterLifePointPlus;
		public int monsterAttackPowerPlus;
		public int monsterCurePowerPlus;
		public int monsterSpeedPlus;
		public string name;
		public string description;
		public string expiryTime;
		public string deliveredTime;
		
		public bool Expired()
		{
			// A present without an expiry time is never expired. Otherwise it counts as expired
			// from the exact expiry moment onward, by the local clock.
			var maybe = GetExpiryTime();
			var result = maybe.Map( ( d ) => { var now = DateTime.Now; return ( now >= d ).Wrap(); } );
			return result.GetOrElse( false );
		}
		
		public Option<DateTime> GetExpiryTime()
		{
			// Only null means no expiry; an empty string is still handed to Parse.
			if( expiryTime == null ) {
				return new None<DateTime>();
			}
			return new Some<DateTime>( Parse( expiryTime ) );
		}
		
		public Option<long> ItemId {
			get {
				var kind = GetItemKind();
				// Stones and unrecognised kinds yield None; every other kind returns the stored
				// id.
				if( kind == Item.Kind.None || kind == Item.Kind.Stone ) {
					return new None<long>();
				}
				return new Some<long>( itemId );
			}
		}
		
		public Option<int> MonsterLevel {
			get {
				var kind = GetItemKind();
				// This and the four stat properties below apply only to monster presents; every
				// other kind yields None.
				if( kind != Item.Kind.Monster ) {
					return new None<int>();
				}
				return new Some<int>( monsterLevel );
			}
		}
		
		public Option<int> MonsterAttackPowerPlus {
			get {
				var kind = GetItemKind();
				if( kind != Item.Kind.Monster ) {
					return new None<int>();
				}
				return new Some<int>( monsterAttackPowerPlus );
			}
		}
		
		public Option<int> MonsterSpeedPlus {
			get {
				var kind = GetItemKind();
				if( kind != Item.Kind.Monster ) {
					return new None<int>();
				}
				return new Some<int>( monsterSpeedPlus );
			}
		}
		
		public Option<int> MonsterCurePowerPlus {
			get {
				var kind = GetItemKind();
				if( kind != Item.Kind.Monster ) {
					return new None<int>();
				}
				return new Some<int>( monsterCurePowerPlus );
			}
		}
		
		public Option<int> MonsterLifePointPlus {
			get {
				var kind = GetItemKind();
				if( kind != Item.Kind.Monster ) {
					return new None<int>();
				}
				return new Some<int>( monsterLifePointPlus );
			}
		}
		
		public Item.Kind GetItemKind()
		{
			return Item.GetKind( itemKind );
		}
	}
}

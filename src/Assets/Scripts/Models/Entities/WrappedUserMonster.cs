/*
 * Combines a user's monster with its level table to derive stats, growth experience, gold values
 * and progress toward the next level. Each stat getter interpolates the monster's min and max by
 * level and adds the plus bonus scaled by a GlobalSetting factor. It computes this once and caches
 * the result as an EncryptLong. Later changes to the wrapped monster are therefore not seen by
 * stats already read. Skills and the leader skill are built once in the constructor.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
	public class WrappedUserMonster
	{
		private UserMonster userMonster;
		private MonsterParameter monsterParameter;
		private DateTime gotTime;
		
		/// <summary>
		/// Each cache starts as None, is filled on the first read of its property, and is never
		/// reset.
		/// </summary>
		private Option<EncryptLong> _lifePoint = new None<EncryptLong>();
		private Option<EncryptLong> _lifePointPlusPower = new None<EncryptLong>();
		private Option<EncryptLong> _attackPower = new None<EncryptLong>();
		private Option<EncryptLong> _attackPowerPlusPower = new None<EncryptLong>();
		private Option<EncryptLong> _curePower = new None<EncryptLong>();
		private Option<EncryptLong> _curePowerPlusPower = new None<EncryptLong>();
		private Option<EncryptLong> _speed = new None<EncryptLong>();
		private Option<EncryptLong> _speedPlusPower = new None<EncryptLong>();

		public WrappedUserMonster( UserMonster userMonster, MonsterParameter monsterParameter )
		{
			this.userMonster = userMonster;
			this.monsterParameter = monsterParameter;
			// With all three slots empty the list is empty. Otherwise CreateForSkill is tried for
			// slots 1 to 3, and Flatten keeps only the slots that produced a skill.
			if( this.userMonster.monster.skill1 == null && this.userMonster.monster.skill2 == null && this.userMonster.monster.skill3 == null ) {
				Skills = new List<UserSkill>();
			} else {
				List<int> indices = new List<int> { 1, 2, 3 };
				Skills = indices.Map( ( i ) => { return UserSkill.CreateForSkill( this.UserMonster, i );} ).Flatten();
			}
			LeaderSkill = UserSkill.CreateForLeaderSkill( this.UserMonster );
		}
		
		public List<UserSkill> Skills { get; private set; }
		public Option<UserSkill> LeaderSkill { get; private set; }

		public UserMonster UserMonster {
			get {
				return userMonster;
			}
		}
		
		public Monster Monster {
			get {
				return userMonster.monster;
			}
		}
		
		public MonsterParameter MonsterParameter {
			get {
				return monsterParameter;
			}
		}
		
		public long LifePoint {
			get {
				if( !_lifePoint.IsDefined() ) {
					// Reading LifePointPlusPower here fills that cache too on the first LifePoint
					// read.
					long value = GetCurrentLongValue( userMonster.monster.maxLifePoint, userMonster.monster.minLifePoint ) + LifePointPlusPower;
					_lifePoint = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _lifePoint.Get().Value;
			}
		}

		public long LifePointPlusPower {
			get {
				if( !_lifePointPlusPower.IsDefined() ) {
					// The product is computed in int before widening. Example: 3 plus points with
					// a factor of 10 would give 30.
					int value = this.userMonster.lifePointPlus * GlobalSetting.LifePointPlusPerOne;
					_lifePointPlusPower = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _lifePointPlusPower.Get().Value;
			}
		}

		public long AttackPower {
			get {
				if( !_attackPower.IsDefined() ) {
					long value = GetCurrentLongValue( userMonster.monster.maxAttackPower, userMonster.monster.minAttackPower ) + AttackPowerPlusPower;
					_attackPower = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _attackPower.Get().Value;
			}
		}

		public long AttackPowerPlusPower {
			get {
				if( !_attackPowerPlusPower.IsDefined() ) {
					int value = this.userMonster.attackPowerPlus * GlobalSetting.AttackPowerPlusPerOne;
					_attackPowerPlusPower = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _attackPowerPlusPower.Get().Value;
			}
		}

		public long CurePower {
			get {
				if( !_curePower.IsDefined() ) {
					long value = GetCurrentLongValue( userMonster.monster.maxCurePower, userMonster.monster.minCurePower ) + CurePowerPlusPower;
					_curePower = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _curePower.Get().Value;
			}
		}

		public long CurePowerPlusPower {
			get {
				if( !_curePowerPlusPower.IsDefined() ) {
					int value = this.userMonster.curePowerPlus * GlobalSetting.CurePowerPerOne;
					_curePowerPlusPower = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _curePowerPlusPower.Get().Value;
			}
		}

		public long Speed {
			get {
				if( !_speed.IsDefined() ) {
					long value = GetCurrentLongValue( userMonster.monster.maxSpeed, userMonster.monster.minSpeed ) + SpeedPlusPower;
					_speed = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _speed.Get().Value;
			}
		}
		
		public long SpeedPlusPower {
			get {
				if( !_speedPlusPower.IsDefined() ) {
					int value = this.userMonster.speedPlus * GlobalSetting.SpeedPlusPerOne;
					_speedPlusPower = new Some<EncryptLong>( new EncryptLong( value ) );
				}
				return _speedPlusPower.Get().Value;
			}
		}
		
		public long GrownExp {
			get {
				// Linear from half the base at level 1 to the full base at max level. Example:
				// base 1000, max level 50, level 26 gives (1000-500)/49 = 10 by integer division,
				// times 25 plus 500, so 750. The max level check comes first, so a max level of 1
				// never reaches the division.
				long minValue = monsterParameter.baseGrownExp / 2;
				long maxValue = monsterParameter.baseGrownExp;
				int maxLevel = this.monsterParameter.GetMaxLevel();
				if( userMonster.level == maxLevel ) {
					return maxValue;
				}
				if( userMonster.level == 1 ) {
					return minValue;
				}
				return ( maxValue - minValue ) / ( maxLevel - 1 ) * ( userMonster.level - 1 ) + minValue;
			}
		}
		
		public long EnhancementGold {
			get {
				// Example: 100 per level at level 5 costs 500.
				return monsterParameter.enhancementGold * userMonster.level;
			}
		}
		
		public long SellGold {
			get {
				// Example: base 200 at level 10 sells for 700.
				return monsterParameter.baseGold + (UserMonster.level * 50);
			}
		}
		
		public Element Element {
			get {
				return Monster.GetElement();
			}
		}
		
		public DateTime GotTime {
			get {
				return gotTime;
			}
		}
		
		public MonsterLevel GetCurrentLevel()
		{
			// Derived from accumulated exp through the table, not from userMonster.level, which
			// the stat getters use.
			return this.monsterParameter.GetLevelByExp( userMonster.exp );
		}
		
		public Option<MonsterLevel> GetNextLevel()
		{
			// Asks the table for the level one above the exp-derived level;
			// GetCurrentRemainExpToNextLevel treats None as no further level.
			return this.monsterParameter.GetLevelByLevel( GetCurrentLevel().level + 1 );
		}
				
		public int GetMaxLevel()
		{
			return monsterParameter.GetMaxLevel();
		}
		
		public bool IsLevelMax()
		{
			// Compares the exp-derived level, not userMonster.level, with the table maximum.
			return monsterParameter.GetMaxLevel() == GetCurrentLevel().level;
		}
		
		public bool IsLoveLevelMax()
		{
			// Max love level means there is no next love level.
			return !userMonster.NextLoveLevel.IsDefined();
		}
		
		public bool IsAllSkillLevelMax()
		{
			// True when there are no skills at all.
			foreach (var skill in Skills) {
				if( !skill.IsSkillLevelMax() ) {
					return false;
				}
			}
			return true;
		}
		
		public bool IsZeroPointPlus()
		{
			return userMonster.lifePointPlus == 0 && userMonster.attackPowerPlus == 0 && userMonster.curePowerPlus == 0 && userMonster.speedPlus == 0;
		}
		
		public long GetTotalPointPlus()
		{
			return userMonster.lifePointPlus + userMonster.attackPowerPlus + userMonster.curePowerPlus + userMonster.speedPlus;
		}
		
		public bool IsPlusMax()
		{
			// True only when the four plus values sum to exactly 396; any other total, larger ones
			// included, gives false.
			return userMonster.lifePointPlus + userMonster.attackPowerPlus + userMonster.curePowerPlus + userMonster.speedPlus == 396;
		}
		
		public bool IsPlusMonster()
		{
			// Counts only the four stat-plus categories.
			var category = Monster.GetCategory();
			return category == Monster.Category.HpPlus || category == Monster.Category.AttackPlus || category == Monster.Category.CurePlus || category == Monster.Category.SpeedPlus;
		}
		
		private long GetCurrentLongValue( long max, long min )
		{
			// Returns max at max level and min at level 1. Otherwise it returns min + round(level
			// * (max - min) / maxLevel). Example: min 100, max 1100, max level 50, level 25 gives
			// a factor of 20, 25 * 20 = 500, result 600. The math runs in float, and Math.Round
			// rounds exact halves to even.
			var maxLevel = monsterParameter.GetMaxLevel();
			if( userMonster.level == maxLevel ) {
				return max;
			}
			if( userMonster.level == 1) {
				return min;
			}
			var remainder = max - min;
			var factor = (float)remainder / (float)maxLevel;
			var rem = userMonster.level * factor;
			var value = (long)Math.Round( rem );

			return min + value;
		}
		
		public bool IsSameMonster( WrappedUserMonster other )
		{
			// Equality is by user monster id, so two wrappers around the same monster match.
			return this.UserMonster.id == other.UserMonster.id;
		}
		
		public long GetCurrentRemainExpToNextLevel()
		{
			// Zero when there is no next level; GetNextLevel is evaluated again for the
			// subtraction.
			if( !GetNextLevel().IsDefined() ) {
				return 0;
			}
			return GetNextLevel().Get().exp - userMonster.exp;
		}
		
		public long GetCurrentRemainExpToNextLoveLevel()
		{
			// Checks the NextLoveLevel property but takes exp from the nextLoveLevel field, minus
			// current love exp.
			if( !userMonster.NextLoveLevel.IsDefined() ) {
				return 0;
			}
			return userMonster.nextLoveLevel.exp - userMonster.loveExp;
		}
		
		public List<UserSkill> GetSkillsBeingAbleToLevelUpByEnhancement()
		{
			// Collects the skills unlocked at the current love level. It then keeps the user
			// skills that are below max level and match one of them by skill id.
			List<Skill> skills = new List<Skill>();
			if( !UserMonster.currentLoveLevel.IsSkill1Locked() && UserMonster.monster.skill1 != null ) {
				skills.Add( UserMonster.monster.skill1 );
			}
			if( !UserMonster.currentLoveLevel.IsSkill2Locked() && UserMonster.monster.skill2 != null ) {
				skills.Add( UserMonster.monster.skill2 );
			}
			if( !UserMonster.currentLoveLevel.IsSkill3Locked() && UserMonster.monster.skill3 != null ) {
				skills.Add( UserMonster.monster.skill3 );
			}
			
			var result = Skills.FilterNot( ( userSkill ) => { return userSkill.IsSkillLevelMax(); } ).Filter( ( userSkill ) => {
				return skills.Any( ( skill ) => { return skill.id == userSkill.skill.id; } );
			} );
			
			return result;
		}
	}
}

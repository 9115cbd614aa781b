/*
 * Tracks a base monster cell and the cells chosen to be consumed for it, and previews the result
 * of enhancement. AddSacrifice and RemoveSacrifice change the list and then recompute the cached
 * experience and gold totals that GetTotalExp and GetTotalNeedGold return.
 * GetAfterExistentUserMonster builds a new UserMonster from the base's values plus those totals
 * and the stat bonuses that GetAfterEnhancementSacrificePlus sums. EnhancementSacrificePlus
 * carries four stat bonuses, each capped at 99.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList
{
	/*****************************************
	 * 通常強化素材計算対象
	 */
	public class EnhancementSacrificePlus
	{
		public int lifePointPlus { get; private set; }
		public int attackPowerPlus { get; private set; }
		public int curePowerPlus { get; private set; }
		public int speedPlus { get; private set; }

		/// <summary>
		/// Each bonus is capped at 99 with no lower bound, so a sum of 130 is stored as 99 and a
		/// negative value passes through unchanged.
		/// </summary>
		public EnhancementSacrificePlus(int lifePointPlus, int attackPowerPlus, int curePowerPlus, int speedPlus)
		{
			this.lifePointPlus = Math.Min(99, lifePointPlus);
			this.attackPowerPlus = Math.Min(99, attackPowerPlus);
			this.curePowerPlus = Math.Min(99, curePowerPlus);
			this.speedPlus = Math.Min(99, speedPlus);
		}
	}

	public class EnhancementCalculator
	{
		//first selected pet
		private UserMonsterCellController baseMonster;

		//sacrifice pets
		List<UserMonsterCellController> sacrificeMonsters = new List<UserMonsterCellController> ();

		private long totalExp;

		private long totalNeedGold;

		private List<MonsterParameter> monsterParameters;

		public EnhancementCalculator (UserMonsterCellController baseMonster)
		{
			this.baseMonster = baseMonster;
		}

		public UserMonsterCellController Base {
			get {
				return baseMonster;
			}
		}

		/// <summary>
		/// The list keeps the order in which cells are added. A cell already present is not
		/// rejected, so callers should check with ExistsSacrifice first if duplicates are unwanted.
		/// </summary>
		public void AddSacrifice(UserMonsterCellController monster)
		{
			sacrificeMonsters.Add (monster);
			CalcEnhancementNeedValue ();
		}

		public bool ExistsSacrifice(UserMonsterCellController monster)
		{
			var result = sacrificeMonsters.Find (s => s == monster);
			return result != null;
		}

		public int SacrificeCount()
		{
			return sacrificeMonsters.Count;
		}

		/// <summary>
		/// Only the first matching entry is dropped. Removing a cell that is not in the list still
		/// triggers a recompute, which leaves the totals unchanged.
		/// </summary>
		public void RemoveSacrifice(UserMonsterCellController monster)
		{
			sacrificeMonsters.Remove (monster);
			CalcEnhancementNeedValue ();
		}

		/// <summary>
		/// This returns the same list instance the totals are computed from, and only AddSacrifice
		/// and RemoveSacrifice refresh totalExp and totalNeedGold.
		/// </summary>
		public List<UserMonsterCellController> GetSacrificeMonsters()
		{
			return sacrificeMonsters;
		}

		/// <summary>
		/// Both totals are rebuilt from scratch. A sacrifice whose element matches the base's has
		/// its grown experience scaled by 15000/10000, so 200 becomes 300. Gold is the base's
		/// per-sacrifice cost times the count, so 3 sacrifices at 500 cost 1500, and with no
		/// sacrifices both totals are 0.
		/// </summary>
		private void CalcEnhancementNeedValue()
		{
			totalExp = 0;
			sacrificeMonsters.ForEach (l => {
				var exp = l.WrappedUserMonster.GrownExp;
				// 属性が同じなら経験地UP
				if (l.WrappedUserMonster.Monster.GetElement() == baseMonster.WrappedUserMonster.Monster.GetElement()) {
					exp = exp * (10000 + 5000) / 10000;
				}
				totalExp += exp;
			});
			totalNeedGold = baseMonster.WrappedUserMonster.EnhancementGold * sacrificeMonsters.Count;
		}

		public long GetTotalExp()
		{
			return totalExp;
		}

		public long GetTotalNeedGold()
		{
			return totalNeedGold;
		}

		/// <summary>
		/// The base's fields are copied into a separate UserMonster, so the base cell's data is not
		/// changed. Experience grows by totalExp and the level is looked up from the new total.
		/// Each stat bonus is then raised by the summed sacrifice bonuses and capped again at 99,
		/// so 90 plus 15 gives 99.
		/// </summary>
		public WrappedUserMonster GetAfterExistentUserMonster()
		{
			UserMonster oldUserMonster = baseMonster.WrappedUserMonster.UserMonster;
			MonsterParameter monsterParameter = baseMonster.WrappedUserMonster.MonsterParameter;

			UserMonster newUserMonster = new UserMonster();
			newUserMonster.attackPowerPlus = oldUserMonster.attackPowerPlus;
			newUserMonster.curePowerPlus = oldUserMonster.curePowerPlus;
			newUserMonster.exp = oldUserMonster.exp;
			newUserMonster.gotTime = oldUserMonster.gotTime;
			newUserMonster.id = oldUserMonster.id;
			newUserMonster.level = oldUserMonster.level;
			newUserMonster.lifePointPlus = oldUserMonster.lifePointPlus;
			newUserMonster.monster = oldUserMonster.monster;
			newUserMonster.protection = oldUserMonster.protection;
			newUserMonster.currentLoveLevel = oldUserMonster.currentLoveLevel;
			newUserMonster.skill1Level = oldUserMonster.skill1Level;
			newUserMonster.skill2Level = oldUserMonster.skill2Level;
			newUserMonster.skill3Level = oldUserMonster.skill3Level;
			newUserMonster.speedPlus = oldUserMonster.speedPlus;
			newUserMonster.userId = oldUserMonster.userId;

			newUserMonster.exp += totalExp;
			newUserMonster.level = monsterParameter.GetLevelByExp(newUserMonster.exp).level;
			
			var plus = this.GetAfterEnhancementSacrificePlus();
			newUserMonster.lifePointPlus += plus.lifePointPlus;
			newUserMonster.attackPowerPlus += plus.attackPowerPlus;
			newUserMonster.curePowerPlus += plus.curePowerPlus;
			newUserMonster.speedPlus += plus.speedPlus;
			
			newUserMonster.lifePointPlus = Math.Min(99, newUserMonster.lifePointPlus);
			newUserMonster.attackPowerPlus = Math.Min(99, newUserMonster.attackPowerPlus);
			newUserMonster.curePowerPlus = Math.Min(99, newUserMonster.curePowerPlus);
			newUserMonster.speedPlus = Math.Min(99, newUserMonster.speedPlus);

			return new WrappedUserMonster (newUserMonster, baseMonster.WrappedUserMonster.MonsterParameter);
		}

		/// <summary>
		/// Each sacrifice adds its own four bonuses, plus 1 to the stat whose category matches its
		/// monster category, so a HpPlus-category sacrifice with lifePointPlus 3 adds 4 to life.
		/// </summary>
		public EnhancementSacrificePlus GetAfterEnhancementSacrificePlus()
		{
			var lifePointPlus = 0;
			var attackPowerPlus = 0;
			var curePowerPlus = 0;
			var speedPlus = 0;
			
			sacrificeMonsters.ForEach(sacrificeMonster => {
				lifePointPlus += AddPointPlusFromFairy(sacrificeMonster, Monster.Category.HpPlus);
				attackPowerPlus += AddPointPlusFromFairy(sacrificeMonster, Monster.Category.AttackPlus);
				curePowerPlus += AddPointPlusFromFairy(sacrificeMonster, Monster.Category.CurePlus);
				speedPlus += AddPointPlusFromFairy(sacrificeMonster, Monster.Category.SpeedPlus);
			
				lifePointPlus += sacrificeMonster.WrappedUserMonster.UserMonster.lifePointPlus;
				attackPowerPlus += sacrificeMonster.WrappedUserMonster.UserMonster.attackPowerPlus;
				curePowerPlus += sacrificeMonster.WrappedUserMonster.UserMonster.curePowerPlus;
				speedPlus += sacrificeMonster.WrappedUserMonster.UserMonster.speedPlus;
			});
			return new EnhancementSacrificePlus(lifePointPlus, attackPowerPlus, curePowerPlus, speedPlus);
		}
				
		private int AddPointPlusFromFairy(UserMonsterCellController cellController, Monster.Category category)
		{
			if (cellController.WrappedUserMonster.Monster.GetCategory() == category) {
				return 1;
			}
			return 0;
		}
	}
}

/*
 * Finds the parameter entry for a monster by matching rarity, category and sub-category. A user
 * monster, a monster or a simple monster can be passed in.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class MonsterParameterDao : DaoListBase<MonsterParameter>
    {
        public MonsterParameterDao()
            : base("MonsterParameter.dat")
        {
        }

        /// <summary>
        /// All three fields must match. The public overloads share this private lookup, so every
        /// kind of monster is matched the same way.
        /// </summary>
        private Option<MonsterParameter> FindByRarityAndCategoryAndSubCategory(int rarity, Monster.Category category, int subCategory)
        {
            return Find((l) => (l.rarity == rarity && l.GetCategory() == category && l.subCategory == subCategory));
        }

        public Option<MonsterParameter> FindBy(UserMonster userMonster)
        {
            // A user monster is matched through its nested monster field.
            return FindBy(userMonster.monster);
        }

        public Option<MonsterParameter> FindBy(Monster monster)
        {
            return FindByRarityAndCategoryAndSubCategory(monster.rarity, monster.GetCategory(), monster.subCategory);
        }

        public Option<MonsterParameter> FindBy(SimpleMonster simpleMonster)
        {
            return FindByRarityAndCategoryAndSubCategory(simpleMonster.rarity, simpleMonster.GetCategory(), simpleMonster.subCategory);
        }
    }
}

/*
 * Looks up monster recipes in MonsterRecipe.dat either by the source monster id or by the id of
 * the resulting monster.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class MonsterRecipeDao : DaoListBase<MonsterRecipe>
    {
        public MonsterRecipeDao()
            : base("MonsterRecipe.dat")
        {
        }

        public Option<MonsterRecipe> FindByFromMonsterId(long fromMonsterId)
        {
            return Find(mr => mr.fromMonsterId == fromMonsterId);
        }

        public Option<MonsterRecipe> FindByToMonsterId(long toMonsterId)
        {
            // The target id is read from the nested toMonster object, whereas the source side uses
            // the flat fromMonsterId field.
            return Find(mr => mr.toMonster.id == toMonsterId);
        }
    }
}

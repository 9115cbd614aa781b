/*
 * Pairs an AreaKey with a count for the user.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserAreaKey : BaseEntity
    {
        public int count;
        public AreaKey areaKey;
    }

}

/*
 * Stores the user's presents as a list in UserPresent.dat, using only the generic list operations
 * of DaoListBase.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class UserPresentDao : DaoListBase<UserPresent>
    {
        public UserPresentDao()
            : base("UserPresent.dat")
        {
        }
    }
}

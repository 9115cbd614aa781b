/*
 * Persists the single User object in User.dat with only the exists, load, save and delete
 * operations inherited from DaoBase.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Dao
{
    public class UserDao : DaoBase<User>
    {
        public UserDao()
            : base("User.dat")
        {
        }
    }
}

/*
 * Persists Account data through DaoBase under the file name Account.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class AccountDao : DaoBase<Account>
    {
        public AccountDao()
            : base("Account.dat")
        {
        }
    }
}

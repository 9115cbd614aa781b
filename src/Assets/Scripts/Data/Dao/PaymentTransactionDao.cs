/*
 * Persists the PaymentTransaction list through DaoListBase under the file name
 * PaymentTransaction.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class PaymentTransactionDao : DaoListBase<PaymentTransaction>
    {
        public PaymentTransactionDao()
			: base("PaymentTransaction.dat")
        {
        }
    }
}

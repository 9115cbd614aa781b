/*
 * Persists the PaymentInfo list under the file name PaymentInfo.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class PaymentInfoDao : DaoListBase<PaymentInfo>
    {
        public PaymentInfoDao()
			: base("PaymentInfo.dat")
        {
        }
    }
}

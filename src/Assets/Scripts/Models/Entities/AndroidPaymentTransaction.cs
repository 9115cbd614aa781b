/*
 * Android payment transaction carrying only a payload string.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class AndroidPaymentTransaction
	{
		public string payload;
	}
}

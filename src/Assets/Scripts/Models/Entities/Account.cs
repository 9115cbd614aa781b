/*
 * Account record with login credentials and tokens; the constructor sets id to -1 and
 * resourceVersion to 0.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class Account
	{
		public long id;
		public string username;
		public string password;
		public string accessToken;
		public string refreshToken;
		public long resourceVersion;

		public Account()
		{
			this.id = -1;
			this.resourceVersion = 0;
		}
	}
}

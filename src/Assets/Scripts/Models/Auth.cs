/*
 * Holds the four string fields of an OAuth 2.0 token response.
 */
namespace Selririx.Moefan.Models
{
	public class Auth
	{
		public string token_type;
		public string refresh_token;
		public string expires_in;
		public string access_token;
	}
}

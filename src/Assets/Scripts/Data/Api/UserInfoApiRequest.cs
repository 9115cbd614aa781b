/*
 * GET of users/@me that expects 200 and parses the body as the player's User record.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserInfoApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, ApiDataSimple<User>>
	{
		public UserInfoApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me" );
			method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				200, // OK
			};
		}
	}
}

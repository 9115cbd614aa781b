/*
 * GET of users/@me/presents/ with no parameters. Only 200 counts as success, and the body is
 * parsed as an ApiDataList of UserPresent.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserPresentListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserPresent>>, ApiDataList<UserPresent>>
	{
		public UserPresentListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/presents/" );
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

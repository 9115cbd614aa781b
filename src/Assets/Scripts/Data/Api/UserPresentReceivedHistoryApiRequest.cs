/*
 * GET of users/@me/presents/histories/ with no parameters. Only 200 counts as success, and the
 * body is parsed as an ApiDataList of UserPresentReceivedHistory.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserPresentReceivedHistoryApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserPresentReceivedHistory>>, ApiDataList<UserPresentReceivedHistory>>
	{
		public UserPresentReceivedHistoryApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/presents/histories/" );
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

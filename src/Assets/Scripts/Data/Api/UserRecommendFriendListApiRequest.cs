/*
 * GET of users/@me/friends/recommends/ with no parameters. Only 200 counts as success, and the
 * body is parsed as an ApiDataList of SimpleUser.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserRecommendFriendListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<SimpleUser>>, ApiDataList<SimpleUser>>
	{
		public UserRecommendFriendListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/recommends/" );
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

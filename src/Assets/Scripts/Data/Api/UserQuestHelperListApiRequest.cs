/*
 * GET of users/@me/quest_helpers/ with no parameters. Only 200 counts as success, and the body is
 * parsed as an ApiDataList of UserQuestHelper, the type FriendGridController displays.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserQuestHelperListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserQuestHelper>>, ApiDataList<UserQuestHelper>>
	{
		public UserQuestHelperListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/quest_helpers/" );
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

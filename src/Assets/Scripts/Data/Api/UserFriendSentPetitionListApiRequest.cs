/*
 * GET of users/@me/friends/petitions/sent/ with no parameters. Only 200 counts as success, and the
 * body is parsed as an ApiDataList of UserFriendSentPetition.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendSentPetitionListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserFriendSentPetition>>, ApiDataList<UserFriendSentPetition>>
	{
		public UserFriendSentPetitionListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/petitions/sent/" );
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

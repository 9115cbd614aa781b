/*
 * GET of users/@me/friends/petitions/received/ with no parameters. Only 200 counts as success, and
 * the body is parsed as an ApiDataList of UserFriendReceivedPetition.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendReceivedPetitionListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserFriendReceivedPetition>>, ApiDataList<UserFriendReceivedPetition>>
	{
		public UserFriendReceivedPetitionListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/petitions/received/" );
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

/*
 * POST that refuses the received petition from userId. For example, 42 gives
 * users/@me/friends/petitions/received/42/refuse. Only 201 counts as success, and the body is
 * parsed as UserFriendReceivedPetition. The petition_not_found code is exposed as a constant.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendPetitionRefuseApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendReceivedPetition>>, ApiDataSimple<UserFriendReceivedPetition>>
	{
		public static readonly string ErrorCodePetitionNotFound = "petition_not_found";

		public UserFriendPetitionRefuseApiRequest (long userId)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/petitions/received/{0}/refuse".Formats (userId) );
			method = ApiRequestHttpMethod.Post;
		}

		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				201, // Created
			};
		}
	}
}

/*
 * POST that approves the received friend petition from userId. For example, 42 gives
 * users/@me/friends/petitions/received/42/approve. Only 201 counts as success, and the body is
 * parsed as UserFriendPetitionApploveResult. The petition_not_found error code is exposed as a
 * constant.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendPetitionApploveApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendPetitionApploveResult>>, ApiDataSimple<UserFriendPetitionApploveResult>>
	{
		public static readonly string ErrorCodePetitionNotFound = "petition_not_found";

		public UserFriendPetitionApploveApiRequest (long userId)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/petitions/received/{0}/approve".Formats (userId) );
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

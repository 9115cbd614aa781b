/*
 * POST that cancels the player's sent petition to userId. For example, 42 gives
 * users/@me/friends/petitions/sent/42/cancel. Only 201 counts as success, and the body is parsed
 * as UserFriendSentPetition. The petition_not_found code is kept as a constant.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendPetitionCancelApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendSentPetition>>, ApiDataSimple<UserFriendSentPetition>>
	{
		public static readonly string ErrorCodePetitionNotFound = "petition_not_found";

		public UserFriendPetitionCancelApiRequest (long userId)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/petitions/sent/{0}/cancel".Formats (userId) );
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

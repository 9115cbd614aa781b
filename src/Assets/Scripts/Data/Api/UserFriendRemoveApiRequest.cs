/*
 * POST that removes userId from the player's friends. For example, 42 gives
 * users/@me/friends/42/remove. Only 201 counts as success, and the body is parsed as UserFriend.
 * The friend_not_found code is exposed as a constant.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendRemoveApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriend>>, ApiDataSimple<UserFriend>>
	{
		public static readonly string ErrorCodeFriendNotFound = "friend_not_found";

		public UserFriendRemoveApiRequest (long userId)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/{0}/remove".Formats (userId) );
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

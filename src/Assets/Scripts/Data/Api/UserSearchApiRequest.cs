/*
 * GET of users/search with aliasId in the query string. For example, abc gives
 * users/search?aliasId=abc. Only 200 counts as success, and the body is parsed as one SimpleUser.
 * The user_not_found code comes with its display message constant.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserSearchApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<SimpleUser>>, ApiDataSimple<SimpleUser>>
	{
		public static readonly string ErrorCodeUserNotFound = "user_not_found";
		public static readonly string ErrorWordUserNotFound = "該当するユーザーが見つかりません。";

		public UserSearchApiRequest (string aliasId)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/search" );
			method = ApiRequestHttpMethod.Get;

			parameters.Add ( "aliasId", aliasId );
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

/*
 * PUT to users/@me that sends the new nickname as a form field in the body. Only 201 counts as
 * success, and the reply is parsed as a User.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserNicknameChangeApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, ApiDataSimple<User>>
	{
		public UserNicknameChangeApiRequest (string nickname)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me" );
			method = ApiRequestHttpMethod.Put;

			parameters.Add ( "nickname", nickname );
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

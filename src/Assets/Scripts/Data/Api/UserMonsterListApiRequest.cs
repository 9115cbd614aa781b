/*
 * GET of users/@me/monsters/ with no parameters. Only 200 counts as success, and the body is
 * parsed as an ApiDataList of UserMonster.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserMonsterListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserMonster>>, ApiDataList<UserMonster>>
	{
		public UserMonsterListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/monsters/" );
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

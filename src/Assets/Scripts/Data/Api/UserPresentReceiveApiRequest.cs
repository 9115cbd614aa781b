/*
 * POST to users/@me/presents/receive carrying the player's current gold, free stones and gacha
 * points along with the present ids to claim. Only 201 counts as success, and the body is parsed
 * as UserPresentReceiveResult.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class UserPresentReceiveApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserPresentReceiveResult>>, ApiDataSimple<UserPresentReceiveResult>>
	{
		public UserPresentReceiveApiRequest (long userGold, long userFreeStone, long userGachaPoint, List<long> ids)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/presents/receive" );
			method = ApiRequestHttpMethod.Post;

			// ユーザー所持ゴールド・無償石・ガチャポイント
			parameters.Add ( "userGold", "{0}".Formats (userGold) );
			parameters.Add ( "userFreeStone", "{0}".Formats (userFreeStone) );
			parameters.Add ( "userGachaPoint", "{0}".Formats (userGachaPoint) );

			// 受け取るプレゼントID
			for(int i = 0; i < ids.Count; i++) {
				// Ids are sent as indexed keys in list order: [7, 9] becomes ids[0]=7 and
				// ids[1]=9. An empty list sends only the three balances.
				parameters.Add ( "ids[{0}]".Formats(i), "{0}".Formats(ids[i]) );
			}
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

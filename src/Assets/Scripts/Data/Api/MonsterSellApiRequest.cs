/*
 * Posts a sale of user monsters, sending the gold held, the gold the sale earns and each monster
 * ID. Unlike the enhancement request, it sends no token.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class MonsterSellApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<MonsterSellResult>>, ApiDataSimple<MonsterSellResult>>
	{
		public MonsterSellApiRequest (long userGold, long gold, List<long> monsters )
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/monsters/sell" );
			method = ApiRequestHttpMethod.Post;
			
			//ユーザー所持ゴールド合計
			parameters.Add ( "userGold", "{0}".Formats (userGold) );
			
			//売却で獲得するゴールコ
			parameters.Add ( "gold", "{0}".Formats (gold) );
			
			//ユーザーモンスターID
			for(int i = 0; i < monsters.Count; i++) {
				// IDs become monsters[0], monsters[1] and so on, in list order. An empty list
				// sends no IDs, and a null list throws at monsters.Count.
				var userMonsterID = monsters[i];
				parameters.Add ( "monsters[{0}]".Formats(i), "{0}".Formats(userMonsterID) );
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

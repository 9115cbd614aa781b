/*
 * Posts an enhancement of one user monster, which is named in the URL. It sends the current gold,
 * the experience and gold gained from the material monsters, the material IDs and a token.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class EnhancementApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<EnhancementResult>>, ApiDataSimple<EnhancementResult>>
	{
		/// <summary>
		/// Code for insufficient gold, paired with ErrorWordShortageGold.
		/// </summary>
		public static readonly string ErrorCodeShortageGold = "shortage_gold";
		public static readonly string ErrorWordShortageGold = "所持金が足りません。";
		
		public EnhancementApiRequest(long userMonsterId, long userGold, long exp, long gold, List<long> monsters, string token)
			: base() 
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/monsters/{0}/enhance".Formats(userMonsterId) );
			method = ApiRequestHttpMethod.Post;
			
			//ユーザ所持ゴールド
			parameters.Add ( "userGold", "{0}".Formats(userGold));
			
			//素材モンスターで獲得した経験値
			parameters.Add ( "exp", "{0}".Formats(exp));
			
			//素材モンスターで獲得したゴールド
			parameters.Add ( "gold", "{0}".Formats(gold));
			
			//強化するユーザモンスターID
			for(int i = 0; i < monsters.Count; i++) {
				// Material IDs go out as indexed keys: the list {12, 34} yields monsters[0]=12 and
				// monsters[1]=34. An empty list adds no keys, and a null list throws at
				// monsters.Count.
				var userMonsterID = monsters[i];
				parameters.Add ( "monsters[{0}]".Formats(i), "{0}".Formats(userMonsterID) );
			}
			
			//トークン
			parameters.Add ( "token", token );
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

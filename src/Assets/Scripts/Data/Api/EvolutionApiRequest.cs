/*
 * Posts an evolution of the user monster named in the URL into toMonsterId. It sends the current
 * gold, the gold gained from materials, numbered material IDs and a token.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class EvolutionApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<Selririx.Moefan.Models.Entities.EvolutionResult>>, ApiDataSimple<Selririx.Moefan.Models.Entities.EvolutionResult>>
	{
		public EvolutionApiRequest (long userGold, long fromUserMonsterId, long toMonsterId, long gold, List<long> materialUserMonsterId, string token)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/monsters/{0}/evolve".Formats(fromUserMonsterId) );
			method = ApiRequestHttpMethod.Post;

			// ユーザの所持ゴールド数( int )
			parameters.Add( "userGold", "{0}".Formats(userGold) );

			// 進化後のモンスターID
			parameters.Add( "toMonsterId", "{0}".Formats(toMonsterId) );
			
			// 素材で獲得したゴールド数(Integer)
			parameters.Add( "gold", "{0}".Formats(gold) );
			
			// 素材で使用するUserMonsterのID(PK)(最大5個)(進化元のモンスターIDは含まれていない)
			for(int i= 0; i < materialUserMonsterId.Count; i++)
			{
				var id = materialUserMonsterId[i];
				// Keys are numbered from 1, so materials {7, 9} become userMonster1Id=7 and
				// userMonster2Id=9. The loop adds one key per element and applies no cap of its
				// own.
				parameters.Add ( "userMonster{0}Id".Formats(i + 1), "{0}".Formats(id) );
			}
			
			// トークン
			parameters.Add( "token", token );

		}
		
		/// <summary>
		/// Only 201 (Created) is listed.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				201,
			};
		}

	}
}

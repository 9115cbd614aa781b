/*
 * Posts a request to raise the monster storage limit. It sends the stones to spend, the stones
 * held and the current maximum, each converted with plain ToString.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class ExtendMaxMonsterStockApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<ExtendMaxMonsterStockResult>>, 
								ApiDataSimple<ExtendMaxMonsterStockResult>>
	{
		/// <summary>
		/// Error codes for storage that is already at its limit and for too few stones, each paired
		/// with one of the ErrorWord messages below.
		/// </summary>
		public static readonly string ErrorCodeStockLimit = "stock_limit";
		public static readonly string ErrorCodeShortageStone = "shortage_stone";
		public static readonly string ErrorWordStockLimit = "これ以上拡張できません。";
		public static readonly string ErrorWordShortageStone = "魔鉱石が足りません。";
		
		public ExtendMaxMonsterStockApiRequest(long stone, long userStone, int maxMonsterStock)
			: base()
		{
			// Like RecoverQuestPointApiRequest, this path has no @me segment, unlike the other
			// user endpoints here.
			uri = GlobalSetting.Api.HostWithPath("users/max_monster_stock/extend");
			method = ApiRequestHttpMethod.Post;
			parameters.Add("stone", stone.ToString());
			parameters.Add("userStone", userStone.ToString());
			parameters.Add("maxMonsterStock", maxMonsterStock.ToString());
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

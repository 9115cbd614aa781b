/*
 * Posts a draw on the gacha whose ID fills the URL. It sends the trade pattern method, the amount
 * owned, the cost and a token.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class GachaDrawApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<GachaDrawResult>>, ApiDataSimple<GachaDrawResult>>
	{
		/// <summary>
		/// Code for a gacha that cannot be found, paired with ErrorWordNotFound. The quest
		/// transaction requests declare the same "not_found" string.
		/// </summary>
		public static readonly string ErrorCodeNotFound = "not_found";
		public static readonly string ErrorWordNotFound = "指定されたガチャは見つかりませんでした。";
		
		public GachaDrawApiRequest (long gachaId, GachaTradePatternType.Method tradePatternTypeMethod, long ownedAmount, long cost, string token)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "gachas/{0}/draw".Formats (gachaId) );
			method = ApiRequestHttpMethod.Post;
			// tradePatternTypeMethodパラメータにはGachaTradePatternTypeのmethodを渡す
			parameters.Add ( "method", "{0}".Formats (tradePatternTypeMethod) );
			parameters.Add ( "ownedAmount", "{0}".Formats (ownedAmount) );
			parameters.Add ( "cost", "{0}".Formats (cost) );
			parameters.Add ( "token", "{0}".Formats (token) );
		}

		/// <summary>
		/// Only 201 (Created) is listed.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				201, // Created
			};
		}
	}
}

/*
 * Builds an authenticated POST that finishes a date for one user monster. It sends the monster's
 * ID, the love experience gained and a token as parameters, and expects a DateFinishResult back as
 * JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class DateTransactionFinishApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<DateFinishResult>>, ApiDataSimple<DateFinishResult>>
	{
		/// <summary>
		/// Error code for running short of date points. It is paired with
		/// ErrorWordShortageDatePoint, the message telling the player they lack date points.
		/// </summary>
		public static readonly string ErrorCodeShortageDatePoint = "shortage_date_point";
		public static readonly string ErrorWordShortageDatePoint = "デートポイントが足りません。";
		
		public DateTransactionFinishApiRequest (long userMonsterId, long loveExp, string token)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/date/transaction/finish" );
			method = ApiRequestHttpMethod.Post;

			//デート情報 ( ユーザーモンスターID/獲得経験値 )
			parameters.Add ( "userMonsterId", "{0}".Formats (userMonsterId) );
			parameters.Add ( "loveExp", "{0}".Formats (loveExp) );

			//トークン
			parameters.Add ( "token", "{0}".Formats (token) );
		}

		/// <summary>
		/// Only 201 (Created) is listed, so this POST's reply must be 201 to match.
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

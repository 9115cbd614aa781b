/*
 * Gets the user's current quest transaction from users/@me/quests/transaction and parses one
 * QuestTransaction from the JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class QuestTransactionApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<QuestTransaction>>, ApiDataSimple<QuestTransaction>>
	{
		/// <summary>
		/// Declared without a matching ErrorWord field, unlike the not_found codes of the continue
		/// and finish requests.
		/// </summary>
		public static readonly string ErrorCodeNotFound = "not_found";
		
		public QuestTransactionApiRequest()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/quests/transaction" );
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

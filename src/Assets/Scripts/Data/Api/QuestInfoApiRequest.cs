/*
 * Gets users/@me/quests/ and parses the JSON as one QuestResult, with no parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class QuestInfoApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<QuestResult>>, ApiDataSimple<QuestResult>>
	{
		public QuestInfoApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/quests/" );
			method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Only 200 (OK) is listed.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				200, // OK
			};
		}
	}
}

/*
 * Gets monsters/parameters/ and parses the JSON into a list of MonsterParameter entries. No
 * parameters are sent.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class MonsterParameterApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<MonsterParameter>>, ApiDataList<MonsterParameter>>
	{
		public MonsterParameterApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "monsters/parameters/" );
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

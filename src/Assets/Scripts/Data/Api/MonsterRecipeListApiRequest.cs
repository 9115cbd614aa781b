/*
 * Gets monsters/recipes/ and parses the JSON into a list of MonsterRecipe entries, with no
 * parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class MonsterRecipeListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<MonsterRecipe>>, 
												ApiDataList<MonsterRecipe>>
	{
		public MonsterRecipeListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "monsters/recipes/" );
			method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Only 200 (OK) is listed; any other status falls outside this list.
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

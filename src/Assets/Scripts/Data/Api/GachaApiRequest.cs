/*
 * Gets the gachas/ endpoint and parses the JSON as one GachaResult, sending no parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class GachaApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<GachaResult>>, 
													ApiDataSimple<GachaResult>>
	{
		public GachaApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "gachas/" );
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

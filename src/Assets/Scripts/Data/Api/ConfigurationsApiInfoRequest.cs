/*
 * Sends a GET to the configurations/ endpoint and parses the JSON reply into a single
 * Configuration wrapped in ApiDataSimple. No parameters are sent.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class ConfigurationsApiInfoRequest : ApiRequestBaseWithAuthentication<JsonParser<
									ApiDataSimple<Configuration>>, ApiDataSimple<Configuration>>
	{
		public ConfigurationsApiInfoRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "configurations/" );
			method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Only 200 (OK) is listed, and a new list is built on each call.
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

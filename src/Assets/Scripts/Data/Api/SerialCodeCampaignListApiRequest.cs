/*
 * Gets serial_code_campaigns/ and parses the JSON into a list of SerialCodeCampaign entries, with
 * no parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class SerialCodeCampaignListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<SerialCodeCampaign>>, ApiDataList<SerialCodeCampaign>>
	{
		public SerialCodeCampaignListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "serial_code_campaigns/" );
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

/*
 * Gets the help/ list as Help entries. It goes through ApiRequestBase rather than the
 * authenticated base that most requests here use.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class HelpApiRequest : ApiRequestBase<JsonParser<ApiDataList<Help>>, ApiDataList<Help>>
	{
		public HelpApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "help/" );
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

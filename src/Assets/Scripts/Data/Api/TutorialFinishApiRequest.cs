/*
 * Sends a PUT with no parameters to mark the tutorial finished and parses the updated User from
 * the JSON reply.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
namespace Selririx.Moefan.Data.Api
{
	public class TutorialFinishApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, 
					ApiDataSimple<User>>
	{
		public TutorialFinishApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/finish_tutorial" );
			method = ApiRequestHttpMethod.Put;
		}

		/// <summary>
		/// Only 201 (Created) is listed for this PUT.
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

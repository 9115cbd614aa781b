/*
 * Sends a PUT that sets the leader and protection flags of the user monster named in the URL. The
 * updated User is parsed from the reply.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class MonsterChangeSettingApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, 
												ApiDataSimple<User>>
	{
		public MonsterChangeSettingApiRequest (long userMonsterId, bool leader, bool protection)
			: base()
		{
			
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/monsters/{0}".Formats (userMonsterId) );
			// Both flags below are lowercased after formatting, so a bool rendered as "True" goes
			// out as "true".
			method = ApiRequestHttpMethod.Put;

			/// リーダ設定
			parameters.Add ( "leader", "{0}".Formats (leader).ToLower() );
			/// プロテクート設定
			parameters.Add ( "protection", "{0}".Formats (protection).ToLower() );
			

		}

		/// <summary>
		/// 201 is listed even though this is a PUT.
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

/*
 * Posts a quest point recovery paid with stones. It sends the stones to spend and the stones held,
 * each converted with ToString.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class RecoverQuestPointApiRequest : ApiRequestBaseWithAuthentication <JsonParser<ApiDataSimple<RecoverQuestPointResult>>, ApiDataSimple<RecoverQuestPointResult>>
	{
		/// <summary>
		/// Codes for a recovery that is already done and for too few stones, each paired with an
		/// ErrorWord message. The shortage pair matches the one in ExtendMaxMonsterStockApiRequest.
		/// </summary>
		public static readonly string ErrorCodeAlreadyRecovered = "already_recovered";
		public static readonly string ErrorCodeShortageStone = "shortage_stone";
		public static readonly string ErrorWordAlreadyRecovered = "既に回復済みです。";
		public static readonly string ErrorWordShortageStone = "魔鉱石が足りません。";
		
		public RecoverQuestPointApiRequest ( long stone, long userStone )
			: base ()
		{
			uri = GlobalSetting.Api.HostWithPath( "users/quest_point/recover" );
			method = ApiRequestHttpMethod.Post;
			parameters.Add ( "stone", stone.ToString() );
			parameters.Add ( "userStone", userStone.ToString() );
		}

		/// <summary>
		/// Only 201 (Created) is listed.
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

/*
 * Posts a serial code to the campaign whose ID fills the URL and parses a
 * SerialCodeRegisterResult. Three error codes cover an invalid code, a used code and a prior
 * registration.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class SerialCodeRegisterApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<SerialCodeRegisterResult>>, ApiDataSimple<SerialCodeRegisterResult>>
	{
		public static readonly string ErrorCodeInvalidCode = "invalid_code";
		public static readonly string ErrorCodeConsumed = "consumed";
		public static readonly string ErrorCodeRegistered = "registered";
		public static readonly string ErrorWordInvalidCode = "シリアルコードが正しくありません。";
		public static readonly string ErrorWordConsumed = "使用済みのシリアルコードです。";
		public static readonly string ErrorWordRegistered = "既に登録済みです。";
		
		public SerialCodeRegisterApiRequest ( long campaignId, string code )
			: base()
		{
			// The path keeps a trailing slash after the ID, for example serial_code_campaigns/7/.
			uri = GlobalSetting.Api.HostWithPath ( "serial_code_campaigns/{0}/".Formats(campaignId) );
			method = ApiRequestHttpMethod.Post;
			// The code is added exactly as given, without Formats.
			parameters.Add ( "code", code );
		}

		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				201, // Created
			};
		}
	}
}

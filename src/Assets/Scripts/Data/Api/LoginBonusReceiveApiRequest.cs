/*
 * Posts to the login bonus receive endpoint with no parameters and parses a
 * LoginBonusReceiveResult from the JSON reply.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// ログインボーナス受け取りAPIリクエスト
	/// </summary>
	public class LoginBonusReceiveApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<LoginBonusReceiveResult>>, ApiDataSimple<LoginBonusReceiveResult>>
	{

		// コンストラクタ
		public LoginBonusReceiveApiRequest()
			: base()
		{
			// リクエスト
			uri = GlobalSetting.Api.HostWithPath( "users/@me/login_bonuses/receive" );
			method = ApiRequestHttpMethod.Post;
		}


		// 成功ステータス一覧取得
		protected override List<int> GetApiSuccessStatusCodes()
		{
			// Only 201 is listed, as for every other POST here except the debug one.
			return new List<int>() 
			{
				201,
			};
		}
	}
}

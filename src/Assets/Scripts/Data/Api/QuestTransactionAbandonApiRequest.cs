/*
 * Posts a withdrawal from a running quest, identified by its transaction ID alone. The reply body
 * is parsed as empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// クエスト撤退APIリクエスト
	/// </summary>
	public class QuestTransactionAbandonApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataEmpty>, ApiDataEmpty>
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public QuestTransactionAbandonApiRequest(long transactionId)
			: base()
		{
			// リクエスト
			uri = GlobalSetting.Api.HostWithPath( "users/@me/quests/transaction/abandon" );
			// No token is sent here, unlike the finish request.
			method = ApiRequestHttpMethod.Post;

			// パラメータ
			// トランザクションID(クエスト開始APIで発行したID)
			parameters.Add ( "transactionId", "{0}".Formats (transactionId) );
		}


		/// <summary>
		/// 成功ステータス一覧取得
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			// Only 201 (Created) is listed, even though the reply carries no data.
			return new List<int>() 
			{
				201, // Created
			};
		}
	}
}

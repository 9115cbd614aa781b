/*
 * Posts a request to continue a quest transaction, sending its ID, the stones to spend and the
 * stones held. The reply is parsed as the updated QuestTransaction.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// クエスト続行APIリクエスト
	/// </summary>
	public class QuestTransactionContinueApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<Selririx.Moefan.Models.Entities.QuestTransaction>>, ApiDataSimple<Selririx.Moefan.Models.Entities.QuestTransaction>>
	{
		/// <summary>
		/// Code for a missing quest transaction, paired with ErrorWordNotFound below. The finish
		/// request declares the same pair.
		/// </summary>
		public static readonly string ErrorCodeNotFound = "not_found";
		public static readonly string ErrorWordNotFound = "クエスト情報が見つかりませんでした。";
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public QuestTransactionContinueApiRequest( long transactionId, long stone, long userStone )
			: base()
		{
			// リクエスト
			uri = GlobalSetting.Api.HostWithPath( "users/@me/quests/transaction/continue" );
			method = ApiRequestHttpMethod.Post;

			// パラメータ
			// トランザクションID(クエスト開始APIで発行したID)
			parameters.Add ( "transactionId", "{0}".Formats (transactionId) );
			// 消費魔鉱石数	Integer
			parameters.Add ( "stone", "{0}".Formats (stone) );
			// ユーザの所持魔鉱石数( int )
			parameters.Add ( "userStone", "{0}".Formats (userStone) );
		}


		/// <summary>
		/// 成功ステータス一覧取得
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			// Only 201 (Created) is listed.
			return new List<int>() 
			{
				201, // Created
			};
		}
	}
}

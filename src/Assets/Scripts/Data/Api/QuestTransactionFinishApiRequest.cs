/*
 * Posts the end of a quest in this order: the transaction ID and token, then a value and a
 * signature for each wave, then skill and life point figures. The reply is parsed as a
 * QuestFinishResult. Each signature is built from its wave value and the same transactionId that
 * is sent alongside it.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// クエスト終了APIリクエスト
	/// </summary>
	public class QuestTransactionFinishApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<
																	Selririx.Moefan.Models.Entities.QuestFinishResult>>, 
																ApiDataSimple<Selririx.Moefan.Models.Entities.QuestFinishResult>>
	{
		public static readonly string ErrorCodeNotFound = "not_found";
		public static readonly string ErrorWordNotFound = "クエスト情報が見つかりませんでした。";
		
		/// <summary>
		/// コンストラクタ
		/// "waves", "sigs", 
		/// "skillUsed", "maxSkillChained", "percentLifePointRemained", "lifePointRecovered", "token", "transactionId"
		/// </summary>
		public QuestTransactionFinishApiRequest(long transactionId, string token, List<long> waves, long skillUsed, int maxSkillChained, int percentLifePointRemained, long lifePointRecovered)
			: base()
		{
			// リクエスト
			uri = GlobalSetting.Api.HostWithPath( "users/@me/quests/transaction/finish" );
			method = ApiRequestHttpMethod.Post;

			// パラメータ
			// トランザクションID(クエスト開始APIで発行したID)
			parameters.Add ( "transactionId", "{0}".Formats (transactionId) );
			// トークン
			parameters.Add( "token", "{0}".Formats (token) );

			// waves, sigs
			for(int i = 0; i < waves.Count; i++) {
				// waves
				parameters.Add ( "waves[{0}]".Formats(i), "{0}".Formats(waves[i]) );
				// sigs
				var origin = "{0}{1}".Formats (waves[i], transactionId);
				// The signature input is the wave text followed directly by the transaction ID
				// text, with no separator. For example, wave 3 and transaction 42 give "342",
				// whose bytes MD5Util.digest hashes.
				var md5 = Selririx.Moefan.Utils.MD5Util.digest (origin.ToBytes ());
				// waves[i] and sigs[i] share the index i, so the two arrays stay the same length.
				// An empty waves list sends neither key.
				parameters.Add ( "sigs[{0}]".Formats (i), "{0}".Formats (md5) );
			}
			
			// スキル使用回数
			parameters.Add ( "skillUsed", "{0}".Formats (skillUsed) );
			// スキル連続使用回数
			parameters.Add ( "maxSkillChained", "{0}".Formats (maxSkillChained) );
			// 体力残量パーセンテージ
			parameters.Add ( "percentLifePointRemained", "{0}".Formats (percentLifePointRemained) );
			// 体力回復量
			parameters.Add ( "lifePointRecovered", "{0}".Formats (lifePointRecovered) );
		}


		/// <summary>
		/// 成功ステータス一覧取得
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			return new List<int>() 
			{
				201, // Created
			};
		}
	}
}

/*
 * Posts the start of a quest. It sends the quest ID, the stones held, the party's monster IDs as
 * indexed keys and, when present, a friend monster ID. The reply is the new QuestTransaction.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// クエスト開始APIリクエスト
	/// </summary>
	public class QuestTransactionStartApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<Selririx.Moefan.Models.Entities.QuestTransaction>>, ApiDataSimple<Selririx.Moefan.Models.Entities.QuestTransaction>>
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public QuestTransactionStartApiRequest( long questId, long userStone, List<long> monsters, Selririx.Moefan.Utils.Option<long> friendMonster )
			: base()
		{
			// リクエスト
			uri = GlobalSetting.Api.HostWithPath( "users/@me/quests/transaction/start" );
			method = ApiRequestHttpMethod.Post;

			// パラメータ
			// クエストID
			parameters.Add ( "questId", "{0}".Formats (questId) );
			// ユーザの所持魔鉱石数
			parameters.Add ( "userStone", "{0}".Formats (userStone) );
			// モンスターID
			for(int i = 0; i < monsters.Count; i++) {
				var monsterID = monsters[i];
				// Indices follow list order from 0, so {5, 8} gives monsters[0]=5 and
				// monsters[1]=8.
				parameters.Add ( "monsters[{0}]".Formats(i), "{0}".Formats(monsterID) );
			}
			// フレンドモンスターID
			friendMonster.ForEach( delegate(long l)
			{
				// Added only inside ForEach's callback, so the key is sent only when the option
				// yields a value.
				parameters.Add ( "friendMonster", "{0}".Formats (l) );
			});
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

/*
 * Maps errors to Japanese messages for the user. Transport failures arrive as RequestError values
 * and server error codes as strings, and each is turned into text by a switch. A fixed title/body
 * pair is also held for the data repair dialog. Unknown values fall back to a generic message with
 * the raw value appended.
 */
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Utils;
using UnityEngine;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// テキストを扱うマネージャ
    /// Jsonで保存しようかと思ったが、こっちの方がビルドが通る率が上がる
    /// </summary>
    public class TextManager : ApplicationSelririxMonoBehaviour<TextManager>
    {
		/// <summary>
		/// Element 0 is the dialog title and element 1 is the body, whose warning lines use a
		/// rich-text color tag.
		/// </summary>
		public static readonly string[] ResourceDownloadRepair = new []{
			"データ修復", 
			"保存されたリソースファイルを一旦削除して、再度ダウンロードを行います。\n" +
			"プレイ中にエラーや強制終了が頻発するなど、\n" +
			"保存されたデータの破損が考えられる場合に、行ってください。\n" + 
			"\n" + 
			"<color=#ff0000ff>※ゲームのプレイデータは消えません。\n" +
			"※削除されたデータを再DLするため、大容量の通信が発生します。\n" +
			"  Wi-Fi環境での通信をお勧めします。</color>\n" + 
			"\n" + 
			"データの修復を行いますか？"
			};

		/// <summary>
		/// 「RequestError」によるテキスト分岐 
		/// </summary>
		public static string GetTextByRequestError(RequestError error)
		{
			switch (error) {
				case RequestError.Error:
					return "通信エラーが発生しました。\n電波状況の良い場所で再試行してください。";
				case RequestError.Aborted:
					return "エラーが発生しました。";
				case RequestError.ConnectionTimedOut:
					return "サーバとの接続がタイムアウトしました。\n電波状況の良い場所で再試行してください。";
				case RequestError.TimedOut:
					return "サーバとの接続がタイムアウトしました。\n電波状況の良い場所で再試行してください。";
				case RequestError.OffLine:
					return "現在オフライン状態です。\n電波状況の良い場所で再試行してください。";
				default:
					// Unlisted values append their enum name, for example "reason[X]" for a member
					// X.
					return "エラーが発生しました。"
                    + "reason[" + error + "]";
			}
		}

		/// <summary>
		/// 「サーバから返されたエラーコード」によるテキスト分岐 
		/// </summary>
		public static string GetTextByErrorCode(string code)
		{
			Debug.Log ("code :: " + code);
			switch(code)
			{
			case "invalid_request":
				return "エラーが発生しました。";
			case "invalid_grant":
				// When a stored account exists, its username is appended so the user can quote it
				// to support; otherwise the shorter message is returned.
				var target = new AccountDao().Load();
				if (target.IsDefined()) {
					var username = target.Get().username;
					return "認証に失敗しました。\nサポートまでお問い合わせください。\n(お問い合わせの際には下記のコードをお伝えください。)\n\n" + username;
				} else {
					return "認証に失敗しました。\nサポートまでお問い合わせください。";
				}
			// Both token codes share one message.
			case "expired_token":
			case "invalid_token":
				return "認証に失敗しました。\nタイトルに戻ります。";
			case "unsupported_app_version":
				return "アプリが更新されています。\nバージョンアップをしてください。";
			case "unsupported_resource_version":
				return "データが更新されています。\n更新を行うため、タイトルに戻ります。";
			default:
				// Unknown codes are shown after a newline under the generic message.
				return "エラーが発生しました。\n"+ code;
			}
		}
	}
}

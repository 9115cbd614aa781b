/*
 * Fetches the default font as raw bytes through BytesParser. It derives from ApiRequestBase, not
 * from the authenticated base that the other download requests use.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// ダウンロードリソースリクエスト
	/// </summary>
	public class DownloadDefaultFontApiRequest : ApiRequestBase<BytesParser, byte[]>
	{
		// コンストラクタ
		public DownloadDefaultFontApiRequest()
			: base()
		{
			// リクエスト
			uri = GlobalSetting.Api.HostWithPath( "/resources/fonts/default" );
			// The path passed above starts with a slash, unlike the other paths given to
			// HostWithPath in these requests.
			method = ApiRequestHttpMethod.Get;
		}


		// 成功ステータス一覧取得
		protected override List<int> GetApiSuccessStatusCodes()
		{
			return new List<int>() 
			{
				200, // OK
			};
		}
	}
}

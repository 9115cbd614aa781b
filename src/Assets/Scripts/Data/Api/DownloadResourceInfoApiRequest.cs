/*
 * Requests the resources/ listing and parses the JSON into DownloadResourceInfoApiData. That type
 * holds the inherited list of DownloadResource entries plus the latest version number.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// ダウンロードリソースAPIデータ
	/// </summary>
	public class DownloadResourceInfoApiData :  ApiDataList<DownloadResource>
	{
		/// <summary>
		/// Latest resource version, reported in the same reply as the list.
		/// </summary>
		public long latestVersion;
		
		public DownloadResourceInfoApiData ()
			: base()
		{
			
		}
	}



	/// <summary>
	/// ダウンロードリソースリクエスト
	/// </summary>
	public class DownloadResourceInfoApiRequest : ApiRequestBaseWithAuthentication<JsonParser<DownloadResourceInfoApiData>, DownloadResourceInfoApiData>
	{
		// コンストラクタ
		public DownloadResourceInfoApiRequest()
			: base()
		{
			// リクエスト
			uri = GlobalSetting.Api.HostWithPath ( "resources/" );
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

/*
 * Downloads one resource file as raw bytes. The file is addressed by version, kind and name in the
 * URL path, and no form parameters are sent.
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
	/// ダウンロードリソースリクエスト
	/// </summary>
	public class DownloadResourceFileApiRequest : ApiRequestBaseWithAuthentication<BytesParser, byte[]>
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DownloadResourceFileApiRequest(long version, DownloadResource.Kind kind, string resourceName)
			: base()
		{
			// Each argument fills one path segment in order. For example, version 12, a kind value
			// K and the name "a.png" give resources/12/K/a.png, with the kind written as Formats
			// renders the enum.
			uri = GlobalSetting.Api.HostWithPath ( "resources/{0}/{1}/{2}".Formats(version, kind, resourceName) );
			method = ApiRequestHttpMethod.Get;
		}


		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				200, // OK
			};
		}
	}
}

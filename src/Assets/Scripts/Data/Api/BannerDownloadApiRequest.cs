/*
 * Describes the authenticated GET for one banner's image, returned as raw bytes by BytesParser
 * rather than JSON; bannerId 12, for example, requests banners/12.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Data.Api
{
    /**
     * バナー画像ダウンロードAPI
     */
    public class BannerDownloadApiRequest : ApiRequestBaseWithAuthentication<BytesParser, byte[]>
    {
        public BannerDownloadApiRequest(long bannerId)
        {
            uri = GlobalSetting.Api.HostWithPath("banners/{0}".Formats(bannerId));
            method = ApiRequestHttpMethod.Get;
        }

        /**
         * API成功ステータスコード
         */
        protected override List<int> GetApiSuccessStatusCodes()
        {
            return new List<int>
            {
                200
            };
        }
    }
}

/*
 * Describes the authenticated GET that fetches the banner list as Banner entries from banners/,
 * with 200 as the only listed success status.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Api
{
    /**
     * バナーAPI
     */
    public class BannerApiRequest : ApiRequestBaseWithAuthentication<
        JsonParser<ApiDataList<Banner>>, ApiDataList<Banner>>
    {
        public BannerApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("banners/");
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

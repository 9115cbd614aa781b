/*
 * Describes the authenticated GET for the current user's album, parsed as one Album entity; the
 * path ends with a slash and only status 200 is listed as success.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Api
{
    /**
     * 図鑑取得API
     */
    public class AlbumApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<Album>>, ApiDataSimple<Album>>
    {
        public AlbumApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("users/@me/albums/");
            method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            return new List<int>
            {
                200
            };
        }
    }
}

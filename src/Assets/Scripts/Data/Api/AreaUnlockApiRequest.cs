/*
 * Describes the authenticated POST that unlocks an island area, parsed as a UserUnlockArea; 201 is
 * the listed success code.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
    /**
     * 島解放API
     */
    public class AreaUnlockApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserUnlockArea>>, ApiDataSimple<UserUnlockArea>>
    {
        public AreaUnlockApiRequest(long areaId, long areaKeyCount)
        {
            uri = GlobalSetting.Api.HostWithPath($"users/@me/areas/{areaId}/unlock");
            method = ApiRequestHttpMethod.Post;
            // The area id goes in the path and the key count travels as a string parameter, e.g.
            // areaId 5 gives users/@me/areas/5/unlock.
            parameters.Add("areaKeyCount", "{0}".Formats(areaKeyCount));
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            return new List<int>
            {
                201
            };
        }
    }
}

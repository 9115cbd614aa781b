/*
 * Posts to debug/monsters/create with no parameters and expects an empty JSON body.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class DebugMonsterCreateApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataEmpty>, ApiDataEmpty>
	{
		public DebugMonsterCreateApiRequest()
			: base ()
		{
			uri = GlobalSetting.Api.HostWithPath ( "debug/monsters/create" );
			method = ApiRequestHttpMethod.Post;
		}
		

		/// <summary>
		/// Unlike the other POST requests here, which list 201, this one lists only 200.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int>() { 200 }; // OK
		}
	}
}

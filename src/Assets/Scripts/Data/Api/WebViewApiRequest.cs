/*
 * Sends a caller-built request through the same authenticated pipeline and returns the body as a
 * string through TextParser. Only 200 counts as success.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
	/// <summary>
	/// APIサーバー上のWebページ(HTML)を認証付きで取得する
	/// </summary>
	public class WebViewApiRequest : ApiRequestBaseWithAuthentication<TextParser, string>
	{
		public WebViewApiRequest (Uri uri, string httpMethod, Dictionary<string, string> args)
			: base()
		{
			this.uri = uri;
			// Case-insensitive: "POST" or "post" gives Post. Any other value, including null,
			// gives Get, which puts args in the query string.
			this.method = string.Equals(httpMethod, "post", StringComparison.OrdinalIgnoreCase) ? ApiRequestHttpMethod.Post : ApiRequestHttpMethod.Get;
			// A null args dictionary simply sends no parameters.
			if (args != null) {
				foreach (var arg in args) {
					parameters.Add ( arg.Key, arg.Value );
				}
			}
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

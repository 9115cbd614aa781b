/*
 * Posts a nickname to users/ to create an account and parses an Account from the reply. It goes
 * through ApiRequestBase rather than the authenticated base.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserCreateApiRequest : ApiRequestBase<JsonParser<ApiDataSimple<Account>>, ApiDataSimple<Account>>
	{
		/// <summary>
		/// Code for a rejected nickname; no message field is declared beside it.
		/// </summary>
		public static readonly string ErrorCodeNgWord = "ng_word";
		
		
		public UserCreateApiRequest(string nickname)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/" );
			method = ApiRequestHttpMethod.Post;
			parameters.Add ( "nickname", nickname );
		}


		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				201, // Created
			};
		}

	}
}

/*
 * Posts an invitation alias ID to invitations/ and expects an InvitationRegisterResult. Two error
 * codes cover an unknown ID and an account that is already registered.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class InvitationRegisterApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<InvitationRegisterResult>>, 
												ApiDataSimple<InvitationRegisterResult>>
	{
		/// <summary>
		/// Paired with ErrorWordInvalidAliasId, the message shown when the entered ID is not found.
		/// </summary>
		public static readonly string ErrorCodeInvalidAliasId = "invalid_alias_id";
		/// <summary>
		/// Same text as SerialCodeRegisterApiRequest.ErrorCodeRegistered, but paired here with this
		/// class's own message field.
		/// </summary>
		public static readonly string ErrorCodeRegistered = "registered";
		public static readonly string ErrorWordInvalidAliasId = "入力されたIDが見つかりません。";
		public static readonly string ErrorWordRegistered = "既に登録済みです。";
		
		public InvitationRegisterApiRequest ( string aliasId )
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "invitations/" );
			method = ApiRequestHttpMethod.Post;
			parameters.Add ( "aliasId", "{0}".Formats(aliasId) );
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

/*
 * POST to users/@me/friends/petitions/ that sends a friend petition to targetUserId. Only 201
 * counts as success, and the body is parsed as UserFriendSentPetition. Each ErrorCode constant is
 * paired with an ErrorWord message for the same case: own or other side's friend limit, own or
 * other side's petition limit, already petitioned, and already friends. Keep each pair in step
 * when adding a case.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendPetitionSendApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendSentPetition>>, ApiDataSimple<UserFriendSentPetition>>
	{
		/// <summary>
		/// Code strings are matched exactly as written, so they must stay identical to the server's
		/// values.
		/// </summary>
		public static readonly string ErrorCodeExceedLimitForOwn = "exceed_limit_for_own";
		public static readonly string ErrorWordExceedLimitForOwn = "フレンド数が上限に達しています。";
		public static readonly string ErrorCodeExceedLimitForOther = "exceed_limit_for_other";
		public static readonly string ErrorWordExceedLimitForOther = "相手のフレンド数が上限に達しています。";
		public static readonly string ErrorCodeExceedPetitionLimitForOwn = "exceed_petition_limit_for_own";
		public static readonly string ErrorWordExceedPetitionLimitForOwn = "フレンド申請数が上限に達しています。";
		public static readonly string ErrorCodeExceedPetitionLimitForOther = "exceed_petition_limit_for_other";
		public static readonly string ErrorWordExceedPetitionLimitForOther = "相手のフレンド申請数が上限に達しています。";
		public static readonly string ErrorCodeAlreadyPetitioned = "already_petitioned";
		public static readonly string ErrorWordAlreadyPetitioned = "既にフレンド申請しています。";
		public static readonly string ErrorCodeAlreadyFriend = "already_friend";
		public static readonly string ErrorWordAlreadyFriend = "既にフレンドです。";

		public UserFriendPetitionSendApiRequest (long targetUserId)
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/petitions/" );
			method = ApiRequestHttpMethod.Post;

			// The target id goes in the form body, not the path: 42 is sent as targetUserId=42.
			parameters.Add ( "targetUserId", "{0}".Formats (targetUserId) );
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

/*
 * Gets the user's friends from users/@me/friends/ and parses the JSON into a list of UserFriend
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Api
{
	public class UserFriendListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserFriend>>, ApiDataList<UserFriend>>
	{
		public UserFriendListApiRequest ()
			: base()
		{
			uri = GlobalSetting.Api.HostWithPath ( "users/@me/friends/" );
			method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Only 200 (OK) is listed.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes ()
		{
			return new List<int> () 
			{
				200, // OK
			};
		}

		
	}
}

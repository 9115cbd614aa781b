/*
 * Keeps the local present list in step with the server and claims presents. Update fetches the
 * whole list, stores it through userPresentDao and then passes it to the caller. Receive sends the
 * chosen ids together with the current user's gold, free stones and gacha points. It then applies
 * the reply: it renews the user, adds the received monsters, saves the remaining presents and,
 * when an area key was received, asks QuestService to refresh. ReserveUpdate and IsReserved share
 * a one-shot flag kept in MemoryStorageManager.
 */
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Services
{

	public class PresentReceiveService
	{
		private UserPresentDao userPresentDao;
		private UserMonsterDao userMonsterDao;

		public PresentReceiveService(UserPresentDao userPresentDao, UserMonsterDao userMonsterDao)
		{
			this.userPresentDao = userPresentDao;
			this.userMonsterDao = userMonsterDao;
		}

		/// <summary>
		/// Memory storage key for the one-shot flag that ReserveUpdate writes and IsReserved reads.
		/// </summary>
		private static readonly string ReserveKey = "PresentReceiveService.ReserveUpdate";

		/// <summary>
		/// ローカルにプレゼント更新の予約をする。
		/// </summary>
		public void ReserveUpdate()
		{
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<bool>(ReserveKey, true);
		}

		/// <summary>
		/// プレゼント更新予約がされているか
		/// </summary>
		/// <returns><c>true</c>, if reserved was ised, <c>false</c> otherwise.</returns>
		public bool IsReserved()
		{
			// Uses PopLoad rather than Load, so the check takes the flag as it reads it.
			return ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<bool>(ReserveKey).IsDefined();
		}

		public bool ExistsExpired()
		{
			var userPresents = userPresentDao.SelectAll();
			// Stops at the first expired present; an empty table returns false.
			foreach (var userPresent in userPresents)
			{
				if (userPresent.Expired())
				{
					return true;
				}
			}
			return false;
		}

		public void Update(Action<List<UserPresent>> onSuccess)
		{
			var request = new UserPresentListApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<UserPresent>>(res => {
				var data = res.GetApiResponse().Data;
				userPresentDao.Save(data.entry);
				onSuccess(data.entry);
			});
			request.Send();
		}

		public void Receive(List<long> ids, Action<UserPresentReceiveResult> onReceiveSuccess, Action onAllSkip, Action onRequestFailure)
		{
			var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
			// The client's current balances go to the server alongside the ids to claim.
			var request = new UserPresentReceiveApiRequest(user.gold, user.wallet.freeStone, user.gachaPoint, ids);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserPresentReceiveResult>>(res => {
				var data = res.GetApiResponse().Data;
				ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(data.entry.user);
				foreach (var receivedUserMonster in data.entry.receivedUserMonsters)
				{
					userMonsterDao.Add(receivedUserMonster);
				}
				var hasArea = false;
				foreach (var result in data.entry.results)
				{
					// Only presents whose status is Receive count here. An area key among them
					// means cached quest data is stale, so QuestService.ReserveUpdate clears its
					// update mark.
					if (result.GetStatus() == UserPresentReceiveResult.Result.Status.Receive && result.userPresent.GetItemKind() == Item.Kind.AreaKey)
					{
						hasArea = true;
						break;
					}
				}

				if (hasArea)
				{
					QuestService.ReserveUpdate();
				}
				userPresentDao.Save(data.entry.userPresents);

				bool hasSuccess = true;
				// Picks the callback: onReceiveSuccess when at least one result has status
				// Receive, onAllSkip when none does.
				foreach (var result in data.entry.results)
				{
					if (result.GetStatus() == UserPresentReceiveResult.Result.Status.Receive)
					{
						hasSuccess = false;
						break;
					}
				}

				if (!hasSuccess)
				{
					onReceiveSuccess(data.entry);
				}
				else
				{
					onAllSkip();
				}
			}, res => {
				// On failure the success handler never runs, so the local user, monsters and
				// presents stay as they were.
				onRequestFailure();
				return true;
			});
			request.Send();
		}
	}
}

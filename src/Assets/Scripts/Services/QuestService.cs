/*
 * Caches quest and area data on the client and keeps a memory-storage mark of when that data was
 * last refreshed. UpdateData downloads quest info in one request and overwrites areas, quests,
 * cleared quests, area keys and category messages. It also rebuilds unlock timers stamped with the
 * local clock, records cleared quests as played and then calls MarkUpdate. IsUpdated compares that
 * mark with the current hour, while the static ReserveUpdate, which PresentReceiveService calls,
 * pops the mark. OpenArea spends one area key to start an area unlock.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Services
{
	public class QuestService
	{
		/// <summary>
		/// Public storage keys; none of them is read inside this class.
		/// </summary>
		public static readonly string SpecialQuestTransition = "SpecialQuestTransition";
		public static readonly string SelectedAreaId = "SelectedAreaId";
		public static readonly string OpenedArea = "OpenedArea";
		public static readonly string OpenedQuest = "OpenedQuest";

		private AreaDao areaDao;
		private QuestDao questDao;
		private ClearedQuestDao clearedQuestDao;
		private PlayedQuestDao playedQuestDao;
		private UserAreaKeyDao userAreaKeyDao;
		private UserUnlockAreaDao userUnlockAreaDao;
		private AreaCategoryMessageDao areaCategoryMessageDao;

		public QuestService(AreaDao areaDao, QuestDao questDao, ClearedQuestDao clearedQuestDao, PlayedQuestDao playedQuestDao,
		                    UserAreaKeyDao userAreaKeyDao, UserUnlockAreaDao userUnlockAreaDao, AreaCategoryMessageDao areaCategoryMessageDao)
		{
			this.areaDao = areaDao;
			this.questDao = questDao;
			this.clearedQuestDao = clearedQuestDao;
			this.playedQuestDao = playedQuestDao;
			this.userAreaKeyDao = userAreaKeyDao;
			this.userUnlockAreaDao = userUnlockAreaDao;
			this.areaCategoryMessageDao = areaCategoryMessageDao;
		}

		public void OpenArea(Action onSuccess, long areaId, UserAreaKey userAreaKey)
		{
			// Sends the key count the client holds; the local count is lowered by one only after
			// the server succeeds.
			var request = new AreaUnlockApiRequest(areaId, userAreaKey.count);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserUnlockArea>>(res => {
				var data = res.GetApiResponse().Data;
				userAreaKey.count = userAreaKey.count - 1;

				var userAreaKeys = userAreaKeyDao.SelectAll();
				// Drops the stored entry for this key type and appends the decremented copy,
				// keeping every other key, so the table never holds two entries for one key.
				var savedUserAreaKeys = userAreaKeys.FilterNot(k => k.areaKey.id == userAreaKey.areaKey.id);
				savedUserAreaKeys.Add(userAreaKey);
				userAreaKeyDao.Save(savedUserAreaKeys);

				var userUnlockArea = new UserUnlockArea();
				// The remaining seconds are anchored to DateTime.Now, the local time at which the
				// reply was handled.
				userUnlockArea.SetUserUnlockArea(data.entry.areaId, data.entry.unlockRemainingSeconds, DateTime.Now);
				userUnlockAreaDao.Add(userUnlockArea);
				onSuccess();
			});
			request.Send();
		}

		public void UpdateData(Action onSuccess, Action onFailure = null, bool needIndicator = true)
		{
			// With needIndicator false the request runs without an indicator, and the final
			// callback hides it only under the same flag, so show and hide stay paired.
			if (needIndicator)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
			}

			var request = new QuestInfoApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<QuestResult>>(res => {
				var result = res.GetApiResponse().Data;
				areaDao.Save(result.entry.areas);
				questDao.Save(result.entry.quests);
				clearedQuestDao.Save(result.entry.clearedQuests);
				userAreaKeyDao.Save(result.entry.userAreaKeys);
				areaCategoryMessageDao.Save(result.entry.categoryMessages);
				var userAreas = new List<UserUnlockArea>();
				// Server entries are rebuilt instead of being saved as they are, so each unlock
				// timer counts from the local time of this refresh.
				foreach (var userUnlockArea in result.entry.userUnlockAreas)
				{
					var newUserUnlockArea = new UserUnlockArea();
					newUserUnlockArea.SetUserUnlockArea(userUnlockArea.areaId, userUnlockArea.unlockRemainingSeconds, DateTime.Now);
					userAreas.Add(newUserUnlockArea);
				}
				userUnlockAreaDao.Save(userAreas);

				var playedQuests = new List<UniRx.Tuple<long, long>>();
				result.entry.quests.ForEach(l => {
					// A quest counts as played when its id appears among the cleared quests, and
					// the pair stored is (areaId, questId); for example, cleared quest 12 in area
					// 3 gives (3, 12).
					var exists = result.entry.clearedQuests.Exists(ll => l.id == ll.id);
					if (exists)
					{
						playedQuests.Add(new UniRx.Tuple<long, long>(l.areaId, l.id));
					}
				});

				// AddAll is skipped when no quest was cleared.
				if (playedQuests.NonEmpty())
				{
					playedQuestDao.AddAll(playedQuests);
				}

				// Runs only after every save, so a failed request leaves the previous mark
				// unchanged.
				MarkUpdate();

				onSuccess();
			}, res => {
				if (onFailure != null)
				{
					onFailure();
				}
				return true;
			}, null, () => {
				if (needIndicator)
				{
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
				}
			});
			request.Send();
		}

		private static readonly string QuestUpdatedKey = "QuestService.Updated";

		private void MarkUpdate()
		{
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<DateTime>(QuestUpdatedKey, DateTime.Now);
		}

		private static readonly string UnlockAreaUpdatedKey = "QuestService.UnlockAreaUpdated";

		public static void ReserveUpdate()
		{
			// Pops the time that MarkUpdate stored and discards it, so a later IsUpdated finds no
			// time and returns false.
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<DateTime>(QuestUpdatedKey);
		}

		public bool IsUpdated()
		{
			var savedTime = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(QuestUpdatedKey);
			if (savedTime.IsDefined())
			{
				var time = savedTime.Get();
				// Counts as fresh only within the same clock hour of the same day: a mark saved at
				// 10:59 with now at 11:00 returns false, while 10:05 with now at 10:55 returns
				// true.
				if (time.Hour != DateTime.Now.Hour || time.Date != DateTime.Now.Date)
				{
					return false;
				}
				return true;
			}
			return false;
		}
	}
}

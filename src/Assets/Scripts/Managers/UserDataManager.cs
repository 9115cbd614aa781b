/*
 * Keeps the downloaded user in memory, loaded from UserDao in Awake. From Start it runs a
 * coroutine every half second that grants naturally recovered quest points and date points and
 * saves the user. Recovery is measured from two timestamps, one per point kind, which reset
 * whenever points are granted or Renew saves a user. Renew and the recovery loop take the same
 * static lock while touching the user and timestamps. The Next…RecoverySeconds properties read
 * those timestamps to report time left.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// ユーザダウンロード済みデータ管理マネージャ
	/// </summary>
	public class UserDataManager : ApplicationSelririxMonoBehaviour<UserDataManager>
	{
		private static object lockObject = new object();

		private UserDao userDao;
		private Option<User> tempUser = new None<User>();
		private System.DateTime lastRecoveredQuestPointTime;
		private System.DateTime lastRecoveredDatePointTime;

		public User CurrentUser
		{
			// With no loaded user this builds a new default User on each read, so edits to it
			// persist only if passed to Renew.
			get { return tempUser.GetOrElse(new User()); }
		}

		public bool ExistCurrentUser
		{
			get { return tempUser.IsDefined(); }
		}

		/// <summary>
		/// 次回AP自然回復までにかかる時間を取得する
		/// </summary>
		public Option<long> NextQuestPointRecoverySeconds
		{
			get
			{
				if (!tempUser.IsDefined())
				{
					return new None<long>();
				}

				User user = tempUser.Get();
				// Time left is the stored countdown minus whole seconds since the last grant. For
				// example, 300 stored and 120 elapsed gives 180. None is returned when points are
				// full or the countdown has run out.
				var nextSeconds = user.NextQuestPointRecoverySeconds - TotalSeconds(lastRecoveredQuestPointTime);

				if (user.questPoint >= user.currentLevel.maxQuestPoint || nextSeconds <= 0)
				{
					return new None<long>();
				}
				return new Some<long>(nextSeconds);
			}
		}

		/// <summary>
		/// 次回DP自然回復までにかかる時間を取得する
		/// </summary>
		public Option<long> NextDatePointRecoverySeconds
		{
			get
			{
				if (!tempUser.IsDefined())
				{
					return new None<long>();
				}

				User user = tempUser.Get();
				var nextSeconds = user.NextDatePointRecoverySeconds - TotalSeconds(lastRecoveredDatePointTime);

				if (user.datePoint >= GlobalSetting.DatePointMax || nextSeconds <= 0)
				{
					return new None<long>();
				}
				return new Some<long>(nextSeconds);
			}
		}

		void Awake()
		{
			userDao = new UserDao();
			tempUser = userDao.Load();
			lastRecoveredQuestPointTime = System.DateTime.Now;
			lastRecoveredDatePointTime = System.DateTime.Now;
		}

		void Start()
		{
			StartCoroutine(Recovery());
		}

		/// <summary>
		/// WaitForSeconds uses scaled time, so this loop stops ticking while TimeManager holds
		/// timeScale at 0.
		/// </summary>
		IEnumerator Recovery()
		{
			while (true) {
				lock(UserDataManager.lockObject) {
					tempUser.Each(user => {
						RecoverQuestPoint(user);
						RecoverDatePoint(user);
					});
				}
				yield return new WaitForSeconds(0.5f);
			}
		}

		private long TotalSeconds(System.DateTime time)
		{
			System.DateTime now = System.DateTime.Now;
			// The cast truncates, so 1.9 elapsed seconds counts as 1.
			return (long)(now - time).TotalSeconds;
		}

		private void RecoverQuestPoint(User user)
		{
			var nextQuestPointRecoverySeconds = user.NextQuestPointRecoverySeconds;
			var totalSeconds = TotalSeconds(lastRecoveredQuestPointTime);
			if (totalSeconds > nextQuestPointRecoverySeconds)
			{
				// One point is granted when the countdown passes, plus one per full interval after
				// it. For example, countdown 100, interval 300 and 750 s elapsed gives (650 / 300)
				// + 1 = 3.
				long count = ((totalSeconds - nextQuestPointRecoverySeconds) / user.oneQuestPointRecoverySeconds) + 1;
				var recoverdQuestPoint = user.questPoint;
				// Quest points already at or above the cap are left unchanged rather than lowered.
				if (user.questPoint < user.currentLevel.maxQuestPoint)
				{
					recoverdQuestPoint = System.Math.Min(user.questPoint + (int)count, user.currentLevel.maxQuestPoint);
				}
				user.questPoint = recoverdQuestPoint;
				// The stored countdown shrinks by the elapsed seconds, floored at 0.
				user.questPointRecoverySeconds = System.Math.Max(user.questPointRecoverySeconds - totalSeconds, 0);
				lastRecoveredQuestPointTime = System.DateTime.Now;
				userDao.Save(user);
			}
		}

		private void RecoverDatePoint(User user)
		{
			var nextDatePointRecoverySeconds = user.NextDatePointRecoverySeconds;
			var totalSeconds = TotalSeconds(lastRecoveredDatePointTime);
			if (totalSeconds > nextDatePointRecoverySeconds)
			{
				long count = ((totalSeconds - nextDatePointRecoverySeconds) / user.oneDatePointRecoverySeconds) + 1;
				// Unlike quest points, Min here also lowers a value above DatePointMax down to the
				// max.
				user.datePoint = System.Math.Min(user.datePoint + (int)count, GlobalSetting.DatePointMax);
				user.datePointRecoverySeconds = System.Math.Max(user.datePointRecoverySeconds - totalSeconds, 0);
				lastRecoveredDatePointTime = System.DateTime.Now;
				userDao.Save(user);
			}
		}

		/// <summary>
		/// Saves, resets both timestamps so recovery counts from now, then replaces tempUser with
		/// whatever UserDao.Load returns.
		/// </summary>
		public void Renew(User user)
		{
			lock(UserDataManager.lockObject) {
				userDao.Save(user);
				lastRecoveredQuestPointTime = System.DateTime.Now;
				lastRecoveredDatePointTime = System.DateTime.Now;
				tempUser = userDao.Load();
			}
		}

		public void UpdateTutorialStatus(User.TutorialStatus tutorialStatus)
		{
			// Reads through the singleton Instance. With no loaded user, this saves a new default
			// User with only the status set.
			User user = UserDataManager.Instance.CurrentUser;
			user.tutorialStatus = tutorialStatus;
			Renew(user);
		}


	}
}

/*
 * Records user-behaviour events by writing them to the Unity log. Every public method formats a
 * message and passes it to Send, which drops everything until Initialize has run.
 */
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// KPI（行動の計測）の送信
	/// 送信先の計測サービスは持たないので、ログに書き出す
	/// </summary>
	public class KPIManager : ApplicationSelririxMonoBehaviour<KPIManager>
	{
		/// <summary>
		/// 計測する行動
		/// </summary>
		public enum TrackTarget
		{
			Tutorial,
			QuestWin,
			QuestLose,
			GachaDrew,
			EnhancementMonster,
			EvolutionMonster,
			DateStart,
			DateLevelUp1to2,
			DateLevelUp2to3,
			DateLevelUp3to4,
			DateLevelUp4to5,
		}

		private bool initialized = false;

		/// <summary>
		/// 起動時に1度呼ぶ
		/// </summary>
		public void Initialize()
		{
			// Repeated calls return early, so the initialize message is logged at most once.
			if (initialized) {
				return;
			}
			initialized = true;
			Send("initialize");
		}

		public void SetCustomTrack(TrackTarget target, string value)
		{
			Send("track {0}: {1}".Formats(target, value));
		}

		public void SetCustomTrack(TrackTarget target, long value)
		{
			// Numeric values reuse the string overload, so they produce the same track message
			// format.
			SetCustomTrack(target, value.ToString());
		}

		public void SetUserLevel(int level)
		{
			Send("user level: {0}".Formats(level));
		}

		/// <summary>
		/// 課金の計測
		/// </summary>
		public void SendPaymentAction(string productId, string currencyCode, double price)
		{
			Send("payment {0}: {1} {2}".Formats(productId, price, currencyCode));
		}

		private void Send(string message)
		{
			// Events sent before Initialize are discarded, not queued.
			if (!initialized) {
				return;
			}
			Debug.Log("KPI " + message);
		}
	}
}

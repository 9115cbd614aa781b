/*
 * Static settings fixed when the type is first used. The server base URL comes from an environment
 * variable, with a local fallback, and the Api, Auth and Payment hosts all use it. The other
 * fields are fixed limits and tuning values for display caps, enhancement gains and battle.
 */
using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// アプリ全体の設定値
	/// 接続先は環境変数 MOEFAN_SERVER_URL (既定 http://127.0.0.1:5080/)
	/// </summary>
	public static class GlobalSetting
	{
		/// <summary>
		/// 接続先ホスト
		/// </summary>
		public class Server
		{
			public Uri Host { get; private set; }

			public Server(string url)
			{
				// The trailing slash matters for new Uri(base, path). A base ending in .../api
				// resolves path x to .../x, replacing the last segment, while .../api/ resolves it
				// to .../api/x.
				this.Host = new Uri(url.EndsWith("/") ? url : url + "/");
			}

			public Uri HostWithPath(string path)
			{
				return new Uri(this.Host, path);
			}
		}

		/// <summary>
		/// Static fields are initialized in textual order, so ServerUrl must stay above the Server
		/// fields and StoreURL that read it.
		/// </summary>
		private static readonly string ServerUrl = Environment.GetEnvironmentVariable("MOEFAN_SERVER_URL") ?? "http://127.0.0.1:5080/";

		public static readonly Server Api = new Server(ServerUrl);
		public static readonly Server Auth = new Server(ServerUrl);
		public static readonly Server Payment = new Server(ServerUrl);

		public static readonly string ApplicationVersion = "1.0.0";
		public static readonly string ClientId = "moefan";
		public static readonly string ClientSecret = "moefan-secret";
		public static readonly string OfficialSiteURL = ServerUrl;
		public static readonly string StoreURL = Api.HostWithPath("store/").ToString();
		public static readonly string GooglePlayLicenseKey = string.Empty;

		/// <summary>
		/// メモリ上の値の暗号化キー
		/// </summary>
		public static readonly int EncKey = 0x5A3C96E1;

		// ニックネーム
		public static readonly int NickNameMaxLength = 10;

		// 表示上の最大値
		public static readonly long DisplayableGoldMax = 999999999L;
		public static readonly long DisplayableStaminaMax = 999L;
		public static readonly int DatePointMax = 5;

		public static long DisplayablePresentCount(long count)
		{
			// Caps the displayed count at 99. For example, 150 displays as 99, while values at or
			// below 99, including negatives, pass through unchanged.
			return Math.Min(count, 99L);
		}

		public static long DisplayableReceivePetitionCount(long count)
		{
			return Math.Min(count, 99L);
		}

		// 強化素材1つあたりの上昇値
		public static readonly int LifePointPlusPerOne = 10;
		public static readonly int AttackPowerPlusPerOne = 5;
		public static readonly int CurePowerPerOne = 3;
		public static readonly int SpeedPlusPerOne = 1;

		// バトル
		public static readonly float ActiveGaugeMaxLength = 1000f;
		public static readonly float ActiveGaugePenartyTimeSec = 2f;
		public static readonly float ChainSkillTimeLimitSec = 20f;
		public static readonly float BattleCriticalRate = 0.1f;
		public static readonly Rate BattleCriticalEnhanced = new Rate(5000);
		public static readonly Rate BattleElementEnhanced = new Rate(5000);
		public static readonly Rate BattleElementWeaken = new Rate(-5000);
	}
}

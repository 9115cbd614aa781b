/*
 * Turns on Unity crash reporting from Awake with an empty version and user id. The flag makes any
 * later InitializeCrashReporting call return without initializing again.
 */
using UnityEngine;
using UnityEngine.CrashLog; // クラッシュレポート用
using Selririx.Framework;


namespace Selririx.Moefan.Managers
{

	public class UnityGamePerformanceManager : ApplicationSelririxMonoBehaviour<UnityGamePerformanceManager>
	{
		private bool isInitializedCrashReporting = false;
		// クラッシュレポート用
		private readonly string projectId = "YOUR_CRASH_REPORTING_PROJECT_ID"; 

		public void Awake()
		{
			InitializeCrashReporting (string.Empty, string.Empty);
		}

		// クラッシュレポートメソッド
		public void InitializeCrashReporting(string version = "", string userId = "")
		{
			// 一度初期化されていたらスルー
			if (isInitializedCrashReporting)
			{
				return;
			}
			// クラッシュレポート機能を有効にする
			CrashReporting.Init (this.projectId, version, userId);
			// The flag is set only after Init returns, so if Init throws, a later call tries
			// again.
			this.isInitializedCrashReporting = true;
		}
	}
}

/*
 * Splits Unity's Awake and Start into one-time application hooks and per-scene hooks, using static
 * flags that outlive scene loads. The first Start creates the global menu and performance managers
 * and subscribes to Unity's log. From then on, any exception shows an alert that returns to the
 * title scene. On destroy it resets whichever global managers still exist.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
	public class GameManager : Selririx.Framework.SelririxMonoBehaviour
	{
		/// <summary>
		/// Static, so only the first GameManager in the process runs OnApplicationAwake; later
		/// scenes run only OnSceneAwake.
		/// </summary>
		private static bool firstAwake = true;
		private static bool firstStart = true;

		private void Awake (){
			if(firstAwake){
				OnApplicationAwake();
				firstAwake = false;
			}
			OnSceneAwake();
		}

		private void Start (){
			if(firstStart){
				OnApplicationStart();
				firstStart = false;
			}
			OnSceneStart();
		}

		private void Update() {
			//30フレームごとにGarbage Collectをする
			if (Time.frameCount % 30 == 0) {
				System.GC.Collect ();
			}
		}

		private void OnDestroy(){
			OnExitScene ();
		}

		protected void OnApplicationAwake(){
			// v1.0.2 フレームレート指定
			ApplicationConfigManager.Instance.ApplyFrameRate();
		}

		protected void OnSceneAwake(){
		}

		protected void OnApplicationStart(){
			GlobalMenuManager.CreateInstance ();

			UnityGamePerformanceManager.CreateInstance ();
			// Subscribed once because it sits behind firstStart, so one exception opens one alert.
			Application.logMessageReceived += HandleLog;
		}
		protected void OnSceneStart(){
		}

		protected void OnExitScene(){
			// Loadして戻った場合はこのシーンを破棄するがグローバルメニューは破棄しないため残っている可能性がある
			if (GlobalMenuManager.LastInstance != null) {
				GlobalMenuManager.LastInstance.SetLayout(GlobalMenuManager.Layout.None);
				GlobalMenuManager.LastInstance.ClearLayout();
				GlobalMenuManager.LastInstance.FadeReset();
				GlobalMenuManager.LastInstance.AllCloseOverlay();
				GlobalMenuManager.LastInstance.ClosePopupWindows();
			}
			if (FileStorageManager.LastInstance != null) {
				FileStorageManager.LastInstance.DeleteTemp ();
			}
			if (AudioManager.LastInstance != null) {
				AudioManager.StopVoice();
			}
			if (AndroidBackKeyManager.LastInstance != null) {
				AndroidBackKeyManager.LastInstance.ClearBackKeyActions();
			}
		}
		// プレハブ:LogHandlerを含めた方が綺麗かもしれないが、この方が気軽に派生元で変更できる
		static void HandleLog(string condition, string stackTrace, LogType type){
			// Only exceptions open the alert, and errors, warnings and plain logs are ignored;
			// pressing OK loads the title scene.
			if (type == LogType.Exception) {
				var menu = GlobalMenuManager.Instance;
				menu.OpenAlertPopupWindow("エラー", "予期せぬエラーが発生しました", () => 
					{ SceneManager.Instance.Load(SceneNames.Title); }
				);
			}
		}
	}
}

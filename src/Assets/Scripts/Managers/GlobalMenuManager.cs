/*
 * Builds and owns game-wide UI that survives scene loads: a GlobalMenu prefab instance with its
 * menu, fade and load indicator controllers, plus a pool of ten ripple particles played where the
 * mouse is pressed. Most public methods forward to those controllers. The popup helpers take a
 * popup from the menu's PopupWindowController and fill in its title, message and buttons. Each
 * shown popup is paired with an AndroidBackKeyManager call that its button handlers undo. Payment
 * windows pass through an age check whose answer is kept in MemoryStorageManager.
 */
using System;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
	public class GlobalMenuManager : Selririx.Framework.ApplicationSelririxMonoBehaviour<GlobalMenuManager>
	{
		private bool initialized = false;
		private GameObject menuInstance;
		private GlobalMenuController globalMenuController;
		private GlobalFadeController globalFadeController;
		private LoadIndicatorController loadIndicatorController;
		/// <summary>
		/// Fixed at ten, and OnGUI cycles through it, so at most ten ripples play at once and the
		/// eleventh press restarts the first.
		/// </summary>
		private ParticleSystem[] ripplePool = new ParticleSystem[10];
		private int ripplePoolIndex = 0;

		public bool IsShowingLoadIndicator {
			// Reads the cached controller, so this must not be read before Initialize has run.
			get { return loadIndicatorController.IsShowing; }
		}

		/// <summary>
		/// Values are set explicitly, and GameManager resets to None when a scene is left.
		/// </summary>
		public enum Layout{
			None = 0,
			Home = 1,
			Quest = 2,
			Date = 3,
			MonsterList = 4,
			Shop = 5,
			Gacha = 6,
			Friend = 7,
			SerialCode = 8,
			Notice = 9,
		};

		void Awake () {
			Initialize();
		}

		void OnGUI(){
			// マウスボタンを押したタイミングでパーティクル発生
			if (Event.current.type == EventType.MouseDown) {
				// マウスのスクリーン上の座標を取る
				Vector3 s = Camera.main.ScreenToWorldPoint (Input.mousePosition);

				// Poolを回す
				ParticleSystem r = ripplePool [ripplePoolIndex];
				// 座標をセット
				r.transform.position = new Vector3 (s.x, s.y, r.transform.position.z);
	
				// Stopping first makes a reused ripple restart at its new position instead of
				// carrying on from where it was.
				if (r.isPlaying) {
					r.Stop ();
				}
				r.Play ();

				// インデックス加算
				ripplePoolIndex++;
				// インデックスが範囲外の場合は最初に戻す
				if (ripplePoolIndex >= ripplePool.Length) {
					ripplePoolIndex = 0;
				}
			}
		}

		/// <summary>
		/// Null-checked, so this does nothing until Initialize has found a GlobalMenuController.
		/// </summary>
		public void SetLayout(Layout layout){
			if (globalMenuController != null) {
				globalMenuController.SetLayout (layout);
			}
		}

		/// <summary>
		/// Same as SetLayout, but also calls OnMenuDown on the controller, which SetLayout alone
		/// does not.
		/// </summary>
		public void ShowLayout(Layout layout){
			if (globalMenuController != null) {
				globalMenuController.SetLayout (layout);
				globalMenuController.OnMenuDown ();
			}
		}

		private void Initialize(){
			// Guards against building a second menu and ripple pool if Initialize is called again.
			if (initialized) {
				return;
			}

			// メニュー
			GameObject menuPrefab = Resources.Load<GameObject> ("Prefabs/UI/GlobalMenu");
			// The menu is parented under this manager and also marked DontDestroyOnLoad, so it
			// stays across scene loads.
			menuInstance = Instantiate (menuPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			transform.AppendChild (menuInstance.transform);
			menuInstance.name = "GlobalMenu";
			DontDestroyOnLoad (menuInstance);
			// Controllers are looked up once among the menu's children and cached; most methods
			// below use them without null checks.
			globalMenuController = menuInstance.GetComponentInChildren<GlobalMenuController> ();
			globalFadeController = menuInstance.GetComponentInChildren<GlobalFadeController> ();

			loadIndicatorController = menuInstance.GetComponentInChildren<LoadIndicatorController> ();

			SetLayout (Layout.None);

			// パーティクルの作成
			GameObject rippleObject = Resources.Load<GameObject>("Prefabs/UI/Ripple");
			for (int i = 0; i < ripplePool.Length; i++) {
				// Each ripple is parented under this manager, and the pool keeps their
				// ParticleSystem components for OnGUI to move and replay.
				GameObject obj = (GameObject)Instantiate (rippleObject);
				transform.AppendChild (obj.transform);
				ripplePool [i] = obj.GetComponent<ParticleSystem> ();
			}

			initialized = true;
		}

		public void InitializeBanner(){
			globalMenuController.InitializeBanner ();
		}

		public void DestroyBanner(){
			globalMenuController.DestroyBanner ();
		}

		public void SetPresentCount(long count){
			globalMenuController.SetPresentCount (count);
		}

		/// <summary>
		/// フレンド申請の件数をセットする
		/// </summary>
		/// <param name="count">Count.</param>
		public void SetFriendReceivedPetitionCount(long count){
			globalMenuController.SetFriendReceivedPetitionCount (count);
		}

		public void ClosePopupWindows(){
			// Looked up on each call rather than cached, as in OpenPopupWindow.
			PopupWindowController popupWindowController = menuInstance.GetComponentInChildren<PopupWindowController>();
			popupWindowController.Delete ();
		}

		public void OpenAgreementWindow(System.Action onClose) {
			// ヘルプにカテゴリを渡す
			MemoryStorageManager.Instance.Save (MemoryStorageManager.StorageKey.HelpCategory, "利用規約");

			GameObject prefab = Resources.Load<GameObject> ("Prefabs/UI/OverlayWindow/HelpWindow");
			Selririx.Moefan.Controllers.GameConfig.HelpWindowController overlay = OpenOverlay<Selririx.Moefan.Controllers.GameConfig.HelpWindowController> (prefab);
			// onClose is invoked without a check when the help window closes, so callers must pass
			// one.
			overlay.onCloseListener = () => {
				onClose ();
			};
		}

		/// <summary>
		/// ポップアップウィンドウを表示する
		/// 内容のアクションは内容側で入れてください
		/// </summary>
		public PopupWindowView OpenPopupWindow(){
			// Hides any load indicator and plays the popup sound before the popup is created;
			// callers still have to Initialize it, add actions and Show it.
			HideLoadIndicator ();
			AudioManager.PlayForSE (SEKey.CommonMessagePopUp);

			// 本ゲームではポップアップウィンドウがつきっぱなしなので事前にprefabは置いてしまう
			PopupWindowController popupWindowController = menuInstance.GetComponentInChildren<PopupWindowController>();
			
			return popupWindowController.Create ();
		}

		/// <summary>
		/// ダイアログのポップアップウィンドウを表示する
		/// </summary>
		public void OpenDialogPopupWindow(string title, string message, Action okAction = null){
			// Normal style with a single OK button.
			OpenDialogPopupWindow(PopupWindowStyle.Normal, title, message, okAction); 
		}

		/// <summary>
		/// ダイアログのポップアップウィンドウを表示する
		/// </summary>
		public void OpenDialogPopupWindow(PopupWindowStyle style, string title, string message, Action okAction = null){
			PopupWindowView popup = OpenPopupWindow ();
			popup.Initialize (title, message, style);
			popup.AddAction (
				new PopupWindowAction (
					PopupWindowActionType.OK,
					(PopupWindowView view, GameObject content) => {
						// Lifts the block set before Show, then dismisses, then runs okAction if
						// one was given.
						Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
						
						view.Dismiss ();
						if (okAction != null) { okAction.Invoke(); }
					}
				)
			);
			// The back key is blocked while the dialog is up, so only the OK button closes it.
			Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
			
			popup.Show (true);
			AudioManager.PlayForSE (SEKey.CommonMessagePopUp);
		}

		public void OpenAlertPopupWindow(string title, string message, Action okAction = null){
			PopupWindowView popup = OpenPopupWindow ();
			popup.Initialize (title, message, PopupWindowStyle.Alert);
			popup.AddAction (
				new PopupWindowAction (
					PopupWindowActionType.OK,
					(PopupWindowView view, GameObject content) => {
						Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
						view.Dismiss ();
						if (okAction != null) { okAction.Invoke(); }
					}
				)
			);
			Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
			popup.Show (true);
			// Same flow as the dialog, but in Alert style with the error sound; GameManager uses
			// this for uncaught exceptions.
			AudioManager.PlayForSE (SEKey.CommonErrorPopUp);
		}

		/// <summary>
		/// Yes/No選択のポップアップウィンドウを表示する
		/// v1.1.7 canUseAndroidBackKeyにtrueを設定した場合、BlockBackKeyActionを使わずDeleteFirstBackKeyActionを使用する。
		/// </summary>
		public PopupWindowView OpenConfirmPopupWindow(string title, string message, Action okAction, Action cancelAction = null, bool canUseAndroidBackKey = false) {
			return OpenConfirmPopupWindow (PopupWindowStyle.Normal, title, message, okAction, cancelAction, canUseAndroidBackKey);
		}

		/// <summary>
		/// Yes/No選択のポップアップウィンドウを表示する
		/// v1.1.7 canUseAndroidBackKeyにtrueを設定した場合、BlockBackKeyActionを使わずDeleteFirstBackKeyActionを使用する。
		/// </summary>
		public PopupWindowView OpenConfirmPopupWindow(PopupWindowStyle style, string title, string message, Action okAction, Action cancelAction = null, bool canUseAndroidBackKey = false) {
			PopupWindowView popup = OpenPopupWindow ();
			popup.Initialize (title, message, style);

			// yesボタンを設定する
			popup.AddAction (
				new PopupWindowAction (
					PopupWindowActionType.Yes,
					(PopupWindowView view, GameObject content) => {
						// Mirrors the setup below: with canUseAndroidBackKey the pushed back key
						// action is removed, otherwise the block is lifted.
						if (canUseAndroidBackKey) {
							Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						} else {
							Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
						}
						view.Dismiss ();
						// okAction is invoked without a null check, so callers must pass one.
						okAction ();
					}
				)
			);

			// Noボタンを設定する
			popup.AddAction (
				new PopupWindowAction (
					PopupWindowActionType.No,
					(PopupWindowView view, GameObject content) => {
						if (canUseAndroidBackKey) {
							Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						} else {
							Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
						}
						view.Dismiss ();
						if (cancelAction != null) { cancelAction.Invoke(); }
					}
				)
			);
			if (canUseAndroidBackKey) {
				// With the back key allowed, pressing it dismisses the popup and runs cancelAction
				// like No, instead of being blocked.
				Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
					popup.Dismiss();
					if (cancelAction != null) { cancelAction.Invoke(); }
				});
			} else {
				Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
			}
			popup.Show (true);
			AudioManager.PlayForSE (SEKey.CommonMessagePopUp);
			return popup;
		}

		public T OpenOverlay<T>(GameObject prefab) where T : OverlayWindowContentController {
			AudioManager.PlayForSE (SEKey.CommonMessagePopUp);
			// Plays the popup sound, then returns whatever GlobalMenuController.OpenOverlay gives
			// for the prefab.
			return globalMenuController.OpenOverlay<T> (prefab);
		}

		public void AllCloseOverlay() {
			globalMenuController.AllCloseOverlay ();
		}

		/// <summary>
		/// 課金ウィンドウを開く
		/// </summary>
		/// <param name="onSuccess">購入に成功した時のコールバック</param>
		/// <param name="onFailed">失敗した時のコールバック</param>
		/// <param name="onClose">閉じた時のコールバック</param>
		public void OpenPaymentWindow(Action onSuccess, Action onFailed, Action onClose = null) {
			// 未成年かどうかを最初に確認する

			Action doOpenPaymentWindow = () => {
				var prefab = Resources.Load<GameObject>("Prefabs/UI/OverlayWindow/PaymentWindow");
				var overlay = OpenOverlay<Selririx.Moefan.Controllers.Payment.PaymentController>(prefab);
				overlay.onPurchaseSuccessListener = () => {
					// Success and failure close the overlay before the caller's callback runs;
					// onSuccess and onFailed must not be null.
					overlay.Close ();
					onSuccess();
				};
				overlay.onPurchaseFailedListener = () => {
					overlay.Close ();
					onFailed();
				};
				overlay.onCloseListener = () => {
					if (onClose != null) { onClose(); }
				};
			};

			Action doNotOpenPaymentWindow = () => {
				if (onClose != null) { onClose(); }
			};

			// Both paths are handed to the age check, so nothing opens directly from here.
			OpenPaymentAgeConfirmWindow (doOpenPaymentWindow, doNotOpenPaymentWindow);
		}

		void OpenPaymentAgeConfirmWindow(Action doOpenPaymentWindow, Action doNotOpenPaymentWindow) {
			// 未成年かどうかの情報はメモリストレージにあるなら そのままOpenPaymentWindowを呼び出す
			var maybeInfo = MemoryStorageManager.Instance.Load<Option<long>> (MemoryStorageManager.StorageKey.UsableMoneyLimitation);
			// A defined value stored under UsableMoneyLimitation opens the payment window at once,
			// without asking.
			if (maybeInfo.IsDefined ()) {
				doOpenPaymentWindow ();
			} else {
				// メモリストレージにないなら、あなたの年齢確認ダイアログにて、選択を行う
				var popup = OpenPopupWindow ();
				// The content is built by a callback that receives the popup view, so the tap
				// handler can dismiss that same view.
				popup.Initialize ("あなたの年齢確認", (PopupWindowView view) => {
					var prefab = Resources.Load<GameObject> ("Prefabs/UI/PopupWindow/PopupWindowPaymentAgeConfirm");
					var content = InstantiateAsChild (prefab);
					var controller = content.GetComponent<Selririx.Moefan.Controllers.Payment.PaymentAgeConfirmController> ();

					// A tap saves the answer, closes the popup, opens payment, then removes the
					// back key action pushed below for this popup.
					controller.onTap += (Option<long> maybeLimitation) => {
						// 選択を保存
						MemoryStorageManager.Instance.Save (MemoryStorageManager.StorageKey.UsableMoneyLimitation, maybeLimitation);

						// ポップアップを閉じる
						view.Dismiss ();

						// 決済ウィンドウを開く
						doOpenPaymentWindow ();

						// バックキーのPop
						Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
					};
					return controller.gameObject;
				});
				popup.AddAction (
					new PopupWindowAction (
						PopupWindowActionType.Cancel,
						(PopupWindowView view, GameObject content) => {
							// ポップアップを閉じる
							view.Dismiss ();

							// ウィンドウを開かない
							doNotOpenPaymentWindow ();

							// バックキーのPop
							Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();

						}
				)
			);
				popup.Show (true);
				AudioManager.PlayForSE (SEKey.CommonMessagePopUp);

				// 年齢確認ウィンドウにてバックキーが押されたときのカスタムのアクション
				Selririx.Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (() => {
					popup.Dismiss ();
					doNotOpenPaymentWindow ();
				});
			}
		}

		/// <summary>
		/// 完全回復アイテムの決済ウィンドウを開く
		/// </summary>
		public void OpenRepairPaymentWindow(Action onSuccess, Action onFailed, Action onClose = null) {
			// Unlike OpenPaymentWindow, this opens straight away with no age check.
			var prefab = Resources.Load<GameObject>("Prefabs/UI/OverlayWindow/RepairPaymentWindow");
			var overlay = OpenOverlay<Selririx.Moefan.Controllers.Payment.RepairPaymentController>(prefab);
			overlay.onPurchaseSuccessListener = () => {
				overlay.Close ();
				onSuccess();
			};
			overlay.onPurchaseFailedListener = () => {
				overlay.Close ();
				onFailed();
			};
			overlay.onCloseListener = () => {
				if (onClose != null) { onClose(); }
			};
		}

		public void ShowLoadIndicator(){
			loadIndicatorController.Show ();
		}

		public void ShowLoadIndicator(Color color){
			loadIndicatorController.Show (color);
		}

		public void HideLoadIndicator(){
			loadIndicatorController.Hide ();
		}

		public bool IsFadeOut(){
			return globalFadeController.IsFadeOut;
		}

		public void FadeIn(float time, Action callback = null){
			globalFadeController.FadeIn (time, callback);
		}

		/// <summary>
		/// Unlike the other overload, callback has no default here.
		/// </summary>
		public void FadeIn(float time, Color color, Action callback){
			globalFadeController.FadeIn (time, color, callback);
		}

		public void FadeOut(float time, Action callback = null){
			// Fades to white when no color is given.
			FadeOut (time, Color.white, callback);
		}

		public void FadeOut(float time, Color color){
			FadeOut (time, color, null);
		}

		public void FadeOut(float time, Color color, Action callback){
			globalFadeController.FadeOut (time, color, callback);
		}

		public void FadeReset(){
			globalFadeController.FadeReset ();
		}

		public GlobalMenuTutorialContainer GetGlobalMenuTutorialContainer(){
			return globalMenuController.GetGlobalMenuTutorialContainer ();
		}

		public void OpenNotice(string url, Action onClose = null){
			globalMenuController.OnNoticeButtonDown (url, onClose);
		}

		public void ClearLayout(){
			// Also clears the footer toggle, which SetLayout(None) does not; GameManager calls
			// both when a scene is left.
			globalMenuController.ClearLayout ();
			globalMenuController.ClearFooterToggle ();
		}
	}
}

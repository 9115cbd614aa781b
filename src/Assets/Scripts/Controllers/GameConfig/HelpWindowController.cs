/*
 * Help overlay that requests the help list from the server behind a loading indicator, stores it
 * through HelpDao, and lists category labels with a clickable button per tip. Clicking a tip fills
 * the content panel with its category, title and body, with the body's stone placeholders replaced
 * by the user's wallet amounts. A category stored in MemoryStorageManager opens that tip at once
 * in direct mode, without a back button. backKeyActionCounter counts the Android back-key actions
 * this window pushed that are still registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Models.Entities;
using Help = Selririx.Moefan.Models.Entities.Help;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.GameConfig
{
	public class HelpWindowController : OverlayWindowContentController
	{
		/// <summary>
		/// カテゴリのラベル情報
		/// </summary>
		public GameObject categoryLabelPrefab;
	
		/// <summary>
		/// ボタンとして機能するhelpタイトルのラベル情報
		/// </summary>
		public GameObject helpButtonPrefab;
	
		/// <summary>
		/// タイトルを表示するパネル
		/// </summary>
		public GameObject mainViewObject;
	
		/// <summary>
		/// 選択したコンテントを表示するためのパネル
		/// </summary>
		public GameObject contentViewAllObject;
	
		/// <summary>
		/// 戻るボタンのパネル
		/// </summary>
		public GameObject backButtonObject;
	
		/// <summary>
		/// ヘルプ詳細はスクロールする
		/// </summary>
		public ScrollRect contentsViewScrollRect;
	
		/// <summary>
		/// 選択したコンテントのカテゴリを表示する
		/// </summary>
		public Text contentCategoryText;
	
		/// <summary>
		/// 選択したコンテントのタイトルを表示する
		/// </summary>
		public Text contentTitleText;
	
		/// <summary>
		/// 選択したコンテントのヘルプ詳細を表示する
		/// </summary>
		public Text contentBodyText;

		/// <summary>
		/// ダイレクト表示モード
		/// </summary>
		private bool directCategoryMode = false;
	
		/// <summary>
		/// 戻るキー用アクションカウンタ
		/// </summary>
		private int backKeyActionCounter = 0;

		/// <summary>
		/// 終了時に実行する動作
		/// </summary>
		public Action onCloseListener = () => {};
	
		private HelpDao helpDao;
		private List<Help> helps;
	
		/// <summary>
		/// 画面を表示します。
		/// </summary>
		void Start ()
		{
			helpDao = new HelpDao ();
			var request = new HelpApiRequest ();
			// The handler runs when the response arrives, after Start has returned; only then are
			// helps set and the list built, so OnClick cannot run earlier.
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<Help>> (res => {
				var data = res.GetApiResponse ().Data;
				this.helpDao.Save (data.entry);
				this.helps = data.entry;
				this.InitializeMainView ();
			}, null, null);
			request.Send ();
	
			// Both panels start hidden so the tip list shows first.
			contentViewAllObject.SetActive (false);
			backButtonObject.SetActive (false);

			// 戻るキーアクション
			backKeyActionCounter++;
			// The counter is raised before the push and lowered when the action runs.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (() => {
				backKeyActionCounter--;
				DoCloseProcess ();
			});	
		}
	
		/// <summary>
		/// 閉じる
		/// </summary>
		public void OnClose ()
		{	
			// 「閉じる」アクションをカウンタを調整しながら削除
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction ();
			backKeyActionCounter--;

			DoCloseProcess ();
		}

		/// <summary>
		/// 閉じる時の処理
		/// </summary>
		private void DoCloseProcess ()
		{
			onCloseListener ();
			Close ();

			// 戻るボタン押下でどこにも遷移しない設定がされているため、
			// 戻るアクションカウンタが１以上なら、
			// 戻るボタン動作を残さないために最後戻るアクションを１つ削除する
			if (backKeyActionCounter > 0) {
				// Example: Start pushes the close action (counter 1) and opening a tip pushes a
				// back action (counter 2). Pressing the close button deletes one entry (1), so
				// this deletion leaves none behind. Closing with the back key from the list
				// reaches 0 and deletes nothing.
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction ();
			}
		}

		/// <summary>
		/// 戻るボタンを押した時の処理
		/// </summary>
		public void OnBack ()
		{	
			// 「戻る」アクションをカウンタを調整しながら削除
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction ();
			backKeyActionCounter--;

			DoOnBack ();
		}
		
		/// <summary>
		/// 戻るボタンを押した時の処理の本体
		/// </summary>
		private void DoOnBack ()
		{
			// Hides the content panel and back button, revealing the tip list again.
			contentViewAllObject.SetActive (false);
			backButtonObject.SetActive (false);
		}
	
		/// <summary>
		/// 一覧を生成
		/// </summary>
		private void InitializeMainView ()
		{	
			// タイトルパネルを作成(１階層)
			foreach (Help help in helps) {
				// 生成する
				CreateTextLabel (categoryLabelPrefab, help.category, mainViewObject);
				// Tip buttons get OnClick as their listener; category labels get none.
				foreach (Help.Tips tips in help.tips) {
					// 生成する
					CreateTextLabel (helpButtonPrefab, tips.title, mainViewObject, this.OnClick);
				}
			}

			// 格納されたカテゴリナンバーの取得
			var helpCategory = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<string> (MemoryStorageManager.StorageKey.HelpCategory);
			// The stored value is matched against tip titles in OnClick, so it must equal a title
			// to show anything.
			if (helpCategory.IsDefined ()) {
				// ダイレクトモード
				directCategoryMode = true;

				// カテゴリナンバーに、ヘルプのクリックイベント発火
				OnClick (helpCategory.Get());
			}
		}

		/// <summary>
		/// クリック時の処理
		/// </summary>
		/// <param name="label">ヘルプナンバー</param>
		private void OnClick (string label)
		{
			// スクロールバーを表示時は先頭化する
			contentsViewScrollRect.verticalNormalizedPosition = 1.0f;

			// After the scroll resets to the top, the first tip whose title equals the label wins,
			// with categories searched in list order; with no match, only the scroll position
			// changes.
			foreach (Help help in helps) {
				foreach (Help.Tips tips in help.tips) {
					// 対象コンテンツ判定
					if (tips.title == label) {
						// 表示//
						contentCategoryText.text = help.category;
						contentTitleText.text = tips.title;
						contentBodyText.text = this.ReplaceStone (tips.body);

						// タイトルパネルからコンテンツ表示へ切り替える
						contentViewAllObject.SetActive (true);
						
						// ダイレクトモードでないなら、戻るボタン用パネルを表示
						if (!directCategoryMode) {
							backButtonObject.SetActive (true);

							// 戻るで戻るボタンを押下した時の処理を戻る時のアクションへ登録する
							backKeyActionCounter++;
							// In the list view each opened tip pushes one back action, so the back
							// key returns to the list; in direct mode none is pushed and back
							// closes the window.
							ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (() => {
								backKeyActionCounter--;
								DoOnBack ();
							});	
						}

						return;
					}
				}
			}
		}
	
		/// <summary>
		/// ラベルを生成する
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="parent">Parent.</param>
		private void CreateTextLabel (GameObject prefab, string text, GameObject parent, Action<string> callback = null)
		{
			GameObject labelObject = Instantiate (prefab) as GameObject;
			HelpTextButton labelMenu = labelObject.GetComponent<HelpTextButton> ();
			labelMenu.SetText (text);
			// worldPositionStays false keeps the prefab's local layout values under the new
			// parent.
			labelObject.transform.SetParent (parent.transform, false);

			if (callback != null) {
				labelMenu.AddListener (callback);
			}
		}
		
		/// <summary>
		/// help中のデータを置き換える
		/// </summary>
		/// <param name="text">対象文字列</param>
		/// <returns>置き換えた文字列</returns>
		private string ReplaceStone (string text)
		{
			// 有効ユーザーがいれば、置き換える
			if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.ExistCurrentUser) {
				// カンマ区切りの文字列取得
				var stoneText = NumberUtil.ToStringWithComma (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.stone);
				var freeStoneText = NumberUtil.ToStringWithComma (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.freeStone);

				// ${stone} and ${free_stone} become the NumberUtil-formatted wallet amounts;
				// neither token contains the other, so the order of the two Replace calls does not
				// matter.
				return 
					text
					.Replace ("${stone}", stoneText)
					.Replace ("${free_stone}", freeStoneText);
			}

			// 有効ユーザーがいなければ、0へ置き換え
			else {
				// Without a current user both placeholders show 0.
				return 
					text
					.Replace ("${stone}", "0")
					.Replace ("${free_stone}", "0");
			}	
		}
	}
}

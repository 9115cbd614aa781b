/*
 * Drives a battle settings window with two modes: a default view with abandon and cancel buttons,
 * and an abandon-confirm view with a warning, a commit button and a cancel button. SetInfo writes
 * the wave and treasure counts and opens the default mode. Every mode switch pushes one back-key
 * action onto AndroidBackKeyManager and counts it in backKeyActionCounter, so closing or
 * committing can delete exactly that many before raising its listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// バトルシステム設定オーバーレイ制御
	/// </summary>
	public class BattleSystemSettingOverlayController : OverlayWindowContentController {
		//--------------------------------------------------------------
		#region フィールド
		//--------------------------------------------------------------
		/// <summary>
		/// WAVE情報テキスト
		/// </summary>
		public Text waveInfoText;

		/// <summary>
		/// ノーマル宝箱数テキスト
		/// </summary>
		public Text normalTreasureCountText;

		/// <summary>
		/// レア宝箱数テキスト
		/// </summary>
		public Text rareTreasureCountText;

		/// <summary>
		/// 超レア宝箱数テキスト
		/// </summary>
		public Text superRareTreasureCountText;

		/// <summary>
		/// デフォルトラベルオブジェクト
		/// </summary>
		public GameObject defaultLabelObject;

		/// <summary>
		/// 途中放棄ラベルオブジェクト
		/// </summary>
		public GameObject abandonLabelObject;

		/// <summary>
		/// 途中放棄警告オブジェクト
		/// </summary>
		public GameObject abandonWarningObject;

		/// <summary>
		/// デフォルト途中放棄ボタンオブジェクト
		/// </summary>
		public GameObject defaultAbandonButtonObject;

		/// <summary>
		/// 途中放棄確定ボタンオブジェクト
		/// </summary>
		public GameObject abandonCommitButtonObject;

		/// <summary>
		/// デフォルトキャンセルボタンオブジェクト
		/// </summary>
		public GameObject defaultCancelButtonObject;

		/// <summary>
		/// 途中放棄確認キャンセルボタンオブジェクト
		/// </summary>
		public GameObject abandonCommitCancelButtonObject;
		#endregion

		//--------------------------------------------------------------
		#region プロパティ
		//--------------------------------------------------------------
		/// <summary>
		/// バックキーアクションカウンター
		/// </summary>
		private int backKeyActionCounter;
		#endregion

		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// 閉じるボタンリスナー
		/// </summary>
		public event Action onCloseListener = () => { } ;

		/// <summary>
		/// 途中放棄リスナー
		/// </summary>
		public event Action onAbandonListener = () => { } ;

		/// <summary>
		/// 情報を設定する
		/// </summary>
		/// <param name='currentWave'>現在のWAVE</param>
		/// <param name='maxWave'>最大のWAVE</param>
		/// <param name='normalTreasure'>ノーマル宝箱数</param>
		/// <param name='rareTreasure'>レア宝箱数</param>
		/// <param name='superRareTreasure'>超レア宝箱数</param>
		public void SetInfo(int currentWave, int maxWave, int normalTreasure, int rareTreasure, int superRareTreasure) {
			var currentUser = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
			// Current wave over maximum wave, e.g. 2 and 5 give "2/5".
			waveInfoText.text = "{0}/{1}".Formats(currentWave, maxWave);
			// The #,0 pattern adds group separators and no decimals, so 12345 shows as 12,345
			// where the culture groups digits with commas.
			normalTreasureCountText.text = "{0:#,0}".Formats(normalTreasure);
			rareTreasureCountText.text = "{0:#,0}".Formats(rareTreasure);
			superRareTreasureCountText.text = "{0:#,0}".Formats(superRareTreasure);
			// Pushes a back-key action that closes the window, e.g. the counter goes from 0 to 1
			// on first open.
			ChangeMode(true);
		}

		/// <summary>
		/// 途中放棄確認が押されたときに実行される
		/// </summary>
		public void OnAbandonConfirm() {
			// Pushes a second back-key action on top of the default one, so right after SetInfo
			// the counter becomes 2.
			ChangeMode(false);
		}

		/// <summary>
		/// 途中放棄が押されたときに実行される
		/// </summary>
		public void OnAbandonCommit() {
			// Removes this window's back-key actions before the listener runs; the OnClose that
			// follows clears again and finds the counter already at 0.
			ClearBackKeyAction();
			onAbandonListener();
			OnClose();
		}

		/// <summary>
		/// 閉じるが押された際に実行される
		/// </summary>
		public void OnClose() {
			DoOnClose();
		}

		/// <summary>
		/// 途中放棄確認のキャンセルが押された際に実行される
		/// </summary>
		public void OnCommitCancel() {
			// Deletes one action, then ChangeMode(true) pushes a new default one: from a counter
			// of 2 it goes to 1, then back to 2.
			RemoveBackKeyAction();
			DoOnCommitCancal();
		}

		/// <summary>
		/// 閉じるが押された際の実行処理
		/// </summary>
		private void DoOnClose() {
			ClearBackKeyAction();
			onCloseListener();
			Close();
		}

		/// <summary>
		/// 途中放棄確認のキャンセル処理本体
		/// </summary>
		private void DoOnCommitCancal() {
			// When the back key leads here, its lambda has already lowered the counter, so no
			// RemoveBackKeyAction call is made.
			ChangeMode(true);
		}

		/// <summary>
		/// モードを変える
		/// </summary>
		private void ChangeMode(bool defaultMode) {
			defaultLabelObject.SetActive(defaultMode);
			abandonLabelObject.SetActive(!defaultMode);
			abandonWarningObject.SetActive(!defaultMode);

			// 通常オブジェクトの表示切り替え
			defaultAbandonButtonObject.SetActive(defaultMode);
			abandonCommitButtonObject.SetActive(!defaultMode);
			defaultCancelButtonObject.SetActive(defaultMode);
			abandonCommitCancelButtonObject.SetActive(!defaultMode);
			if (defaultMode) {
				// Running this lambda does not go through RemoveBackKeyAction, so it lowers the
				// counter itself before closing; DoOnClose then deletes whatever the counter still
				// holds.
				AddBackKeyAction(() => {
					backKeyActionCounter--;
					DoOnClose();
				});
			} else {
				// In confirm mode the back key returns to the default mode, and that pushes a
				// fresh default-mode action.
				AddBackKeyAction(() => {
					backKeyActionCounter--;
					DoOnCommitCancal();
				});
			}
		}

		/// <summary>
		/// バックキーアクションを追加する
		/// </summary>
		private void AddBackKeyAction(Action action) {
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(action);
			// Each push is counted so that ClearBackKeyAction knows how many deletes to make.
			backKeyActionCounter++;
		}

		/// <summary>
		/// バックキーアクションを削除する
		/// </summary>
		private void RemoveBackKeyAction() {
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
			backKeyActionCounter--;
		}

		/// <summary>
		/// 追加したバックキーアクションを全て削除する
		/// </summary>
		private void ClearBackKeyAction() {
			// The pre-decrement runs the body once per counted action: with 3 it deletes at 2, 1
			// and 0 and stops at -1, and with 0 it deletes nothing.
			while (--backKeyActionCounter >= 0) {
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
			}
			// Resets the -1 the loop leaves behind.
			backKeyActionCounter = 0;
		}
		#endregion
	}
}

/*
 * Displays chain skill state read from a MonsterActionManager, which Initialize must supply before
 * any method other than Hide runs. When the manager has a ChargeSkillTimeLimit action, Show writes
 * its chain number, a remaining-time gauge and a value, and records the highest chain seen.
 * Otherwise Hide resets the display. Both getters refresh first, so they return values for the
 * current action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// チェインスキル制御
	/// </summary>
	public class ChainSkillController :  Framework.SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region フィールド
		//--------------------------------------------------------------
		public GameObject labelObject;
		public Text chainValueText;
		public UnityEngine.UI.Slider restTimeGauge;
		public Text restValueText;
		#endregion

		//--------------------------------------------------------------
		#region プロパティ
		//--------------------------------------------------------------
		/// <summary>
		/// モンスターアクション管理
		/// </summary>
		private MonsterActionManager monsterActionManager;

		/// <summary>最大チェイン数</summary>
		private int maxChain;

		/// <summary>現在のチェイン数</summary>
		private int currentChain;
		#endregion

		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// 開始する際に実行される
		/// </summary>
		private void Start() {
			// Hide touches only UI fields and the chain counter, so it can run before Initialize
			// has supplied the manager.
			Hide();
		}

		/// <summary>
		/// 初期化する
		/// </summary>
		/// <param name='monsterActionManager'>モンスターアクション管理</param>
		public void Initialize(MonsterActionManager monsterActionManager) {
			this.monsterActionManager = monsterActionManager;
			battleSpeedDao = new BattleSpeedDao();
		}

		/// <summary>
		/// チャージ現在値を反映する
		/// </summary>
		public void UpdateChainCount() {
			// Only the first action of this type is used, and Show looks it up again itself.
			var chain = monsterActionManager.FindByActionObjectType(ActionObjectType.ChargeSkillTimeLimit).FirstOption();
			if (chain.IsDefined()) {
				Show();
			} else {
				Hide();
			}
		}

		/// <summary>
		/// 表示する
		/// </summary>
		public void Show() {
			var chain = monsterActionManager.FindByActionObjectType(ActionObjectType.ChargeSkillTimeLimit).FirstOption ();
			if (chain.IsDefined ()) {
				labelObject.SetActive(true);
				ChainSkill chainSkill = chain.Get () as ChainSkill;
				chainValueText.text = "{0}".Formats(chainSkill.GetChain());
				restTimeGauge.minValue = 0f;
				restTimeGauge.maxValue = 1f;
				// The gauge shows 1 minus the rate, e.g. a rate of 0.25 fills it to 0.75.
				restTimeGauge.value = restTimeGauge.maxValue - chainSkill.GetRestTimeRate();
				float max = chainSkill.CurrentMaxSpeed();
				// The shown value applies the same inversion to the maximum speed, e.g. a max of
				// 20 and a rate of 0.25 give Round(20 - 5) = 15.
				float newValue = Mathf.Round(max - max * chainSkill.GetRestTimeRate());
				restValueText.text = "{0}".Formats(newValue);

				currentChain = chainSkill.GetChain ();
				UpdateMaxChain (chainSkill.GetChain ());
			}
		}

		/// <summary>
		/// 非表示にする
		/// </summary>
		public void Hide() {
			currentChain = 0;
			// The display shows 1 while the stored current chain is 0; maxChain is left as it is.
			chainValueText.text = "{0}".Formats(1);
			labelObject.SetActive(false);
		}

		/// <summary> 最大チェイン数を取得する; </summary>
		public int GetMaxChain() {
			UpdateChainCount ();
			return maxChain;
		}

		/// <summary> 現在のチェイン数を取得する; </summary>
		public int GetCurrentChain() {
			UpdateChainCount ();
			return currentChain;
		}


		private BattleSpeedDao battleSpeedDao;

		/// <summary> チェインの最高数を更新する; </summary>
		private void UpdateMaxChain(int chain) {
			// maxChain never falls, since Hide leaves it alone, so it holds the highest chain this
			// component has seen, e.g. chains 3, 5 and 2 give 5.
			maxChain = Math.Max (maxChain, chain);
		}
		#endregion
	}
}

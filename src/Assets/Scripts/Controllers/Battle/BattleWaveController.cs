/*
 * Tracks the battle's wave number, which runs from 1 up to a maximum, and plays an intro effect
 * for the current wave. Intialize sets the range, ApplyBattleSession can overwrite the current
 * wave, and NextWave advances it until the last wave. Show is a coroutine the caller runs to its
 * end. It plays the boss warning on the last wave when that is enabled, a game-start text on the
 * first wave, and a wave-start text otherwise, waiting for a time taken from each effect.
 */
using System.Collections;
using UnityEngine;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;
using TextFx.LegacyContent;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// バトルWAVE管理
	/// </summary>
	public class BattleWaveController : Framework.SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region フィールド
		//--------------------------------------------------------------
		/// <summary>
		/// ゲームスタート時WAVE演出
		/// </summary>
		public GameObject gameStartTextFx;

		/// <summary>
		/// 途中WAVE演出
		/// </summary>
		public GameObject waveStartTextFx;

		/// <summary>
		/// ボスWAVE演出
		/// </summary>
		public GameObject bossWarningFx;

		/// <summary>
		/// WAVE表示の旗
		/// </summary>
		public UnityEngine.UI.Image waveDisplayFlag;

		/// <summary>
		/// ボスのLPゲージ
		/// </summary>
		public Views.MyLifePointBar bossLifeGauge;
		#endregion

		//--------------------------------------------------------------
		#region プロパティ
		//--------------------------------------------------------------
		/// <summary>ボスエンカウント演出を使うかどうか</summary>
		private bool useBossEncounterEffect;

		/// <summary>
		/// 現在のWAVE
		/// </summary>
		public int CurrentWave { get; private set; }

		/// <summary>
		/// 最大WAVE
		/// </summary>
		public int MaxWave { get; private set; }

		/// <summary>
		/// 特殊エリアかどうか
		/// </summary>
		public bool IsSpecialArea { get; private set; }
		#endregion

		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// 開始する際に実行される
		/// </summary>
		private void Start() {
		}

		/// <summary>
		/// 初期化する
		/// </summary>
		/// <param name='maxWave'>最大WAVE</param>
		public void Intialize(int maxWave, bool isSpecialArea, bool useBossEncounterEffect = true) {
			// Waves are counted from 1; IsFirstWave and the first Show depend on this start value.
			CurrentWave = 1;
			MaxWave = maxWave;
			IsSpecialArea = isSpecialArea;
			this.useBossEncounterEffect = useBossEncounterEffect;
		}

		/// <summary>
		/// バトルセッションをWAVE情報に適用する
		/// </summary>
		/// <param name='battleSession'>バトルセッション</param>
		public void ApplyBattleSession(BattleSession battleSession) {
			CurrentWave = battleSession.wave;
		}

		/// <summary>
		/// 次のWAVEに進める
		/// </summary>
		/// <returns>次のWAVEに進めた場合は<c>true</c>、最終WAVEの場合は<c>false</c></returns>
		public bool NextWave() {
			// With MaxWave 3, wave 1 becomes 2 and wave 2 becomes 3; at 3 it returns false and
			// stays at 3. A wave already above the maximum also returns false.
			if (MaxWave <= CurrentWave) {
				return false;
			}
			CurrentWave += 1;
			return true;
		}

		/// <summary>
		/// 第一WAVEかどうかを判定する
		/// </summary>
		/// <returns>第一WAVEの場合は<c>true</c>、そうでない場合は<c>false</c></returns>
		public bool IsFirstWave() {
			return CurrentWave == 1;
		}

		/// <summary>
		/// 最終WAVEかどうかを判定する
		/// </summary>
		/// <returns>最終WAVEの場合は<c>true</c>、そうでない場合は<c>false</c></returns>
		public bool IsLastWave() {
			// Only an exact match counts, so a wave above MaxWave is not treated as the last wave.
			return MaxWave == CurrentWave;
		}

		/// <summary>
		/// 処理終了前に実行される
		/// </summary>
		public void MarkEnd() {
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 表示を実行
		/// </summary>
		public IEnumerator Show() {

			// The last-wave check comes first, so a one-wave battle with the boss effect enabled
			// shows the boss warning instead of the game-start text.
			if (IsLastWave() && useBossEncounterEffect) {
				bossWarningFx.SetActive(true);
				var fx = bossWarningFx.GetComponent<BossBattleController> ().DoEncountEffect();
				// Forwarding each step of the inner coroutine makes the caller wait through the
				// whole boss effect before the warning object is deactivated.
				while (fx.MoveNext()) {
					yield return fx.Current;
				}
				bossWarningFx.SetActive(false);
			} else if (IsFirstWave()) {
				var fx = (GameObject) Instantiate(gameStartTextFx);
				var effectManagers = fx.GetComponentsInChildren<EffectManager>();
				foreach (var em in effectManagers) {
					// Only text managers whose text begins with BATTLE are rewritten, e.g. to
					// BATTLE1/3; the others keep their own text.
					if (em.Text.StartsWith("BATTLE")) {
						em.SetText(string.Format("BATTLE{0}/{1}", CurrentWave, MaxWave), false);
					}
				}
				float second = fx.GetComponent<EffectSecond>().effectSecond;
				// Waits one second less than the effect length, e.g. 3 seconds gives 2, so control
				// returns while the effect's last second is still playing.
				yield return new WaitForSeconds(second - 1);
			} else {
				var fx = (GameObject) Instantiate(waveStartTextFx);
				var effectManager = fx.GetComponentInChildren<EffectManager>();
				effectManager.SetText(string.Format("BATTLE{0}/{1}", CurrentWave, MaxWave), false);
				float second = fx.GetComponent<EffectSecond>().effectSecond;
				// Waits half the effect length, e.g. 4 seconds gives 2.
				yield return new WaitForSeconds(second / 2);
			}
		}

		/// <summary>
		/// WAVE表示の旗の表示・色を変える
		/// </summary>
		public void SetWaveDisplayFlagActive(bool active, Color color) {
			waveDisplayFlag.gameObject.SetActive(active);
			waveDisplayFlag.color = color;
		}

		/// <summary>
		/// ボスのLPゲージを取得する
		/// </summary>
		public Views.MyLifePointBar GetBossLifeGauge() {
			return bossLifeGauge;
		}

		/// <summary>
		/// 出現を実行
		/// </summary>
		public IEnumerator Appear() {
			yield return null;
		}

		/// <summary>
		/// 消滅を実行
		/// </summary>
		public IEnumerator Disappear() {
			yield return null;
		}
		#endregion
	}
}

/*
 * Connects an enemy monster's life point data to its life bar. It reads the maximum from the
 * monster and passes the animation to the bar's own coroutines. Initialize must run before the
 * other methods, because it fetches the bar. Each effect runs the bar's coroutine inside its own
 * coroutine and then sets the bar to the final value it computed.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// 敵モンスターライフポイントコントローラー
	/// </summary>
	public class EnemyMonsterLifePointController : SelririxMonoBehaviour
	{
		/// <summary>
		/// 回復のオブジェクト
		/// </summary>
		public GameObject recoveredLifePointEffectPrefab;

		/// <summary>
		/// バトルモンスター
		/// </summary>
		private BattleMonster monster;

		/// <summary>
		/// 自分のスライダー
		/// </summary>
		private MyLifePointBar slider;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="monster">バトルモンスター</param>
		public void Initialize(BattleMonster monster)
		{
			this.monster = monster;
			this.slider = GetComponent<MyLifePointBar>();
			// The bar runs from 0 to the monster's maximum and starts at the current life points.
			slider.Initialize(this.monster.CurrentLifePoint, 0, this.monster.MaxLifePoint);
		}

		public void SetCurrentLifePoint(long lifePoint)
		{
			// Re-initializes the bar with a new value and no animation.
			slider.Initialize(lifePoint, 0, this.monster.MaxLifePoint);
		}

		/// <summary>
		/// ダメージ演出
		/// </summary>
		/// <returns>表示順</returns>
		/// <param name="damage">ダメージ</param>
		/// <param name="enemyMonsterDamagedEffectSecond">演出秒数</param>
		public IEnumerator DoDamage(long damage, float enemyMonsterDamagedEffectSecond)
		{
			// The final value is taken from the bar before the animation and clamped at zero. For
			// example, 50 points and 80 damage give 0.
			long finnishedLifePoint = (long)Mathf.Max(this.slider.currentValue - damage, 0);

			IEnumerator effect = slider.DoDamagedEffect(damage, enemyMonsterDamagedEffectSecond);
			// Stepping the bar's enumerator by hand keeps its animation part of this coroutine, so
			// the caller's yield waits for it to end.
			while (effect.MoveNext())
			{
				yield return effect.Current;
			}

			slider.SetValue(finnishedLifePoint);
		}

		public IEnumerator DoDamageEnded(float damagedGaugeEffectSecond)
		{
			// A separate step that lets the trailing damage gauge catch up, after DoDamage has
			// finished.
			IEnumerator effect = slider.FollowDamagedGauge(damagedGaugeEffectSecond);
			while (effect.MoveNext())
			{
				yield return effect.Current;
			}

		}
		/// <summary>
		/// 回復演出
		/// </summary>
		/// <returns>処理</returns>
		/// <param name="recover">回復ポイント</param>
		/// <param name="enemyMonsterDamagedEffectSecond">演出秒数</param>
		public IEnumerator DoRecoveredEffect(int recover, float enemyMonsterDamagedEffectSecond)
		{
			// The final value is capped at the maximum. For example, 90 of 100 points with 30
			// recovered gives 100.
			long finnishedLifePoint = (long)Mathf.Min(this.slider.currentValue + recover, monster.MaxLifePoint);
			GameObject text = (GameObject)Instantiate(recoveredLifePointEffectPrefab);
			// The text is placed under the grandparent, as for damage numbers, and destroyed after
			// the effect time.
			text.transform.SetParent(transform.parent.parent, false);
			StartCoroutine(
				text.GetComponent<PlayerMonsterRecoveredTextController>().DoEffect(
					recover, enemyMonsterDamagedEffectSecond));
			DestroyObject(text, enemyMonsterDamagedEffectSecond);

			IEnumerator effect = slider.DoRecoveredEffect(recover, enemyMonsterDamagedEffectSecond);
			while (effect.MoveNext())
			{
				yield return effect.Current;
			}

			slider.SetValue(finnishedLifePoint);
		}
	}
}

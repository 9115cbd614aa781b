/*
 * Spawns one floating damage number for an enemy hit, animates it with tween components found on
 * the spawned prefab, and removes it once the effect time has passed. The caller runs DoEffect as
 * a coroutine, and the coroutine finishes when the text is destroyed. The text only enlarges when
 * the hit has an element advantage.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// 敵モンスターのダメージ数値テキストコントローラー
	/// </summary>
	public class EnemyMonsterDamagedTextController : SelririxMonoBehaviour
	{
		/// <summary>
		/// テキストオブジェクトのプレハブ
		/// </summary>
		public GameObject textPrefab;

		/// <summary>
		/// 特攻有利時のサイズ倍率
		/// </summary>
		public float enhancedSize = 1.0f;

		/// <summary>
		/// 演出
		/// </summary>
		/// <returns>処理</returns>
		/// <param name="damageDetail">ダメージ詳細</param>
		/// <param name="changeSecond">変化秒数</param>
		public IEnumerator DoEffect(DamageDetail damageDetail, float changeSecond)
		{
			// A new text object is created for every call, so several hits in a row show
			// overlapping numbers.
			GameObject textObject = (GameObject)Instantiate(textPrefab);
			// z座標を持っていない座標なので、2重にペアレントに指定することでキャンバスの中にはめる。
			textObject.transform.SetParent(transform.parent.parent, false);
			DamageTextController damageTextController = textObject.GetComponent<DamageTextController>();

			// Formatting of the number and its style flags is left to DamageTextController on the
			// prefab.
			damageTextController.SetDamage(
				damageDetail.FinalDamage,
				damageDetail.IsCritical,
				damageDetail.IsEnhanceElement,
				damageDetail.IsWeakElement);

			Views.Tween.Player.Impl.BasicTweenPlayer targetTween = textObject.GetComponent<Views.Tween.Player.Impl.BasicTweenPlayer>();
			Views.Tween.Animation.Impl.ScaleCurveTween textScaleTween = textObject.GetComponent<Views.Tween.Animation.Impl.ScaleCurveTween>();
			Views.Tween.Animation.Impl.VectorMoveAddTween textMoveTween = textObject.GetComponent<Views.Tween.Animation.Impl.VectorMoveAddTween>();
			Views.Tween.Animation.Impl.ColorToTween resultTextColorTween = textObject.GetComponent<Views.Tween.Animation.Impl.ColorToTween>();

			textMoveTween.time = changeSecond;
			// The text rises by one sixth of this object's world height, spread over the whole
			// effect time.
			textMoveTween.position = new Vector3(0f, GetWorldSize().y / 6);
			if (damageDetail.IsEnhanceElement) {
				textScaleTween.time = changeSecond / 2;
				// Keyframe times are in seconds and match the tween time. For example, with
				// changeSecond 1.0 the scale goes from this object's local x scale to enhancedSize
				// over 0.5 s.
				textScaleTween.curve = new AnimationCurve(
					new Keyframe(0f, transform.localScale.x),
					new Keyframe(changeSecond / 2, enhancedSize));
			} else {
				// A single-key curve with zero time keeps the text at a constant scale.
				textScaleTween.time = 0;
				textScaleTween.curve = new AnimationCurve(
					new Keyframe(0f, transform.localScale.x));
			}
			resultTextColorTween.time = changeSecond;
			targetTween.Play();

			yield return new WaitForSeconds(changeSecond);
			// The object is destroyed after the full changeSecond, which matches the move and
			// color tween times.
			Destroy(textObject);
		}
	}
}

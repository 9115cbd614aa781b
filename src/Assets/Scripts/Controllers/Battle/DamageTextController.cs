/*
 * Fills a damage popup: the damage as plain digits, CRITICAL or an empty extra text, and a tint on
 * both texts for enhanced or weak element hits.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// ダメージ数のエフェクトテキスト制御
	/// </summary>
	public class DamageTextController : SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region フィールド
		//--------------------------------------------------------------
		/// <summary>
		/// ダメージテキスト
		/// </summary>
		public Text damageText;

		/// <summary>
		/// 追加テキスト
		/// </summary>
		public Text additionalText;
		#endregion

		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// ダメージ値を設定する
		/// </summary>
		public void SetDamage(long damage, bool isCritical, bool isEnhanceElement, bool isWeakElement) {
			damageText.text = string.Format("{0}", damage);
			if (isCritical) {
				additionalText.text = "CRITICAL";
			} else {
				additionalText.text = string.Empty;
			}

			// 属性の場合に色を変更する
			if (isEnhanceElement) {
				// Sets both texts to RGB 255, 128, 156.
				Color color = new Color(1f, 128f / 255f, 156f / 255f);
				SetColor(damageText.gameObject, color);
				SetColor(additionalText.gameObject, color);
			}
			// This is checked after the enhance case, so when both flags are set the light blue
			// tint wins; with neither flag set, the text colors stay as they were.
			if (isWeakElement) {
				Color color = new Color(175f / 255f, 206f / 255f, 252f / 255f);
				SetColor(damageText.gameObject, color);
				SetColor(additionalText.gameObject, color);
			}
		}

		/// <summary>
		/// テキストの色を変える
		/// </summary>
		/// <param name="g">対象オブジェクト</param>
		/// <param name="c">色</param>
		private void SetColor(GameObject g, Color c) {
			// Reads the Text component of the given object, which here is damageText or
			// additionalText itself.
			g.GetComponent<Text>().color = c;
		}
		#endregion
	}
}

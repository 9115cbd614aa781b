/*
 * Shows a chain count in a UI text; the value is set only through Initialize.
 */
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// CHAIN数エフェクト
	/// </summary>
	public class ChainCountEffectController : Framework.SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region フィールド
		//--------------------------------------------------------------
		/// <summary>
		/// チェイン数
		/// </summary>
		public Text countValue;
		#endregion

		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// 初期化する
		/// </summary>
		/// <param name="count">チェイン数</param>
		public void Initialize(int count) {
			// Writes plain digits with no group separators, e.g. 1200 shows as 1200.
			countValue.text = count.ToString();
		}
		#endregion
	}
}

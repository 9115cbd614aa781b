namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// ポップアップウィンドウの見た目
	/// </summary>
	public enum PopupWindowStyle {
		// 本文を左上寄せ
		Normal,
		// 本文を中央寄せ
		NormalWithMiddleCenter,
		// エラー（タイトルを赤で表示）
		Alert,
	}
}

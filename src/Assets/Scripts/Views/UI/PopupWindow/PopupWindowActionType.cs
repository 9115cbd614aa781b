/*
 * ToString of a member becomes the button object name, so renaming a member renames the buttons.
 */
namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// ポップアップウィンドウのボタンの種類（ボタンのオブジェクト名にもなる）
	/// </summary>
	public enum PopupWindowActionType {
		OK,
		Cancel,
		Yes,
		No,
		AppStore,
		OfficialSite,
		Summon,
		PremiumSummon,
		Enhancement,
		Evolution,
	}
}

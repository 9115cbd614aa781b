/*
 * Names the global menu's sub-menus; Monster is its only member.
 */
namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    /// <summary>
    /// グローバルメニューのサブコマンド（フッターのボタンから開くメニュー）
    /// </summary>
    public enum SubCommand
    {
        Monster,
    }
}

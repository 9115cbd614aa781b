namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    /// <summary>
    /// グローバルメニューから開くサブコマンド.
    /// </summary>
    public enum SubCommand
    {
        Monster,
    }
}

namespace Selririx.Moefan.Utils.Logs
{
    /// <summary>
    /// デバッグ用のログ出力（バトルのファイルが別名で読み込む）
    /// </summary>
    public class DebugLogger
    {
    }
}

namespace Selririx.Moefan.Services.EventHandler
{
}

namespace Selririx.Moefan.Models.Exceptions
{
    /// <summary>
    /// 例外の記録（敵モンスターのファイルが別名で読み込む）
    /// </summary>
    public class Logger
    {
    }
}

namespace Selririx.Moefan.Models.Battle.Accessory
{
}

// 整数ユーティリティの名前空間（攻撃コマンドが別名で読み込む）
namespace Selririx.Moefan.Utils.Integer
{
}

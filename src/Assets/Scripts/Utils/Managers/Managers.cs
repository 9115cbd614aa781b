// 画面のスクリプトが読み込む名前空間
namespace Selririx.Moefan.Utils.Managers
{
}

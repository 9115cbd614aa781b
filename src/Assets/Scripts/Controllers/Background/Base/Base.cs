// 背景コントローラーが読み込む名前空間
namespace Selririx.Moefan.Controllers.Background.Base
{
}

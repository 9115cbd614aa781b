// イベントハンドラの名前空間（バトルのアクション管理が読み込む）
namespace Selririx.Moefan.Services.EventHandler
{
}

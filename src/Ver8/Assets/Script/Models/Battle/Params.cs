// バトルのパラメータの名前空間（会話・メッセージのコントローラが読み込む）
namespace Selririx.Moefan.Models.Battle.Params {
}

// 列挙型の名前空間（バトルのファイルが読み込む）
namespace Selririx.Moefan.Models.Enums
{
}

namespace Selririx.Moefan.Models.Enums.DB
{
}

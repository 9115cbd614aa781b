// バトルと画面のスクリプトが読み込む列挙型の名前空間
namespace Selririx.Moefan.Models.Enums
{
}

namespace Selririx.Moefan.Models.Enums.DB
{
}

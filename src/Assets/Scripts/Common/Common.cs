// エンティティが読み込む共通の名前空間
namespace Selririx.Moefan.Common
{
}

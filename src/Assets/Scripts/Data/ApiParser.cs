/*
 * Turns raw response body bytes into the typed data a request returns.
 */
namespace Selririx.Moefan.Data
{
    // レスポンスbodyをデータに変換する
    public interface ApiParser<T>
    {
        T Parse(byte[] content);
    }
}

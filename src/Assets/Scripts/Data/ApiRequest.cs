/*
 * Describes a request that sends itself and then reports either a transport error or an
 * ApiResponse through its handler.
 */
namespace Selririx.Moefan.Data
{
    // ハンドラに渡されるリクエスト
    public interface ApiRequest<T>
    {
        ApiRequestHandler<T> ApiRequestHandler { get; set; }

        // 送信する。結果はハンドラでメインループ上に返る
        void Send();

        ApiResponse<T> GetApiResponse();

        // 通信自体のエラー(ステータスコードなし)
        bool IsError();

        RequestError GetRequestError();
    }
}

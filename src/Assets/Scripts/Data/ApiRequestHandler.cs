namespace Selririx.Moefan.Data
{
    // リクエストの結果を受け取るハンドラ
    public interface ApiRequestHandler<T>
    {
        // 送信前
        void OnSendBefore();

        // ステータスコードが成功の時
        void OnSuccess(ApiRequest<T> req);

        // 通信エラーまたは成功以外のステータスコードの時
        void OnFailure(ApiRequest<T> request);

        // ダウンロード進捗
        void OnProgress(ApiRequest<T> req, int downloaded, int downloadLength);
    }
}

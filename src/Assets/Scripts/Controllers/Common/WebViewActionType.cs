namespace Selririx.Moefan.Controllers.Common
{
    /// <summary>
    /// WebView から来た要求の種類
    /// </summary>
    public enum WebViewActionType
    {
        // WebView を閉じる
        ClosingWebView,
        // シーンを移る
        LoadingScene,
        // API のホストへのリンク（認証付きで取得して表示）
        RequestingApi,
        // 外部へのリンク（ブラウザで開く）
        OpeningUri,
    }
}

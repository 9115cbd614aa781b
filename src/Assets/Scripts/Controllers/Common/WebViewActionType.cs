namespace Selririx.Moefan.Controllers.Common
{
    /// <summary>
    /// WebViewから受け取ったアクションの種類.
    /// </summary>
    public enum WebViewActionType
    {
        ClosingWebView,
        LoadingScene,
        RequestingApi,
        OpeningUri,
    }
}

/*
 * Extends the basic handler so that a loading indicator is shown before a request is sent and
 * hidden when the request succeeds or fails, after which the base behaviour runs. Progress
 * reporting is not offered, because the base receives null for that delegate.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data
{
    /// <summary>
    /// ローディングインジケーターのON/OFFするだけのリクエストハンドラ
    /// </summary>
    public class ApiRequestHandlerWithLoadingIndicator<T> : ApiRequestHandlerBasic<T>
    {
        public ApiRequestHandlerWithLoadingIndicator(
            Action<ApiRequest<T>> onSuccess = null,
            Func<ApiRequest<T>, bool> onBadReuqest = null,
            Action onFinish = null)
            : base(onSuccess, onBadReuqest, null, onFinish)
        {
        }

        public override void OnSendBefore()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
            base.OnSendBefore();
        }

        public override void OnSuccess(ApiRequest<T> req)
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            base.OnSuccess(req);
        }

        public override void OnFailure(ApiRequest<T> request)
        {
             // The indicator is hidden before the base opens any error popup and calls OnFinish.
             ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
             base.OnFailure(request);
        }
    }
}
